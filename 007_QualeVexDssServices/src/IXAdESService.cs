using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
    // Service contract for signing and validating the digital signatures
    // of hashed or binary documents using the XAdES algorithm.
    public interface IXAdESService : IGraphDriveItemSigner, IGraphDriveItemValidator
    {
        // Performs a XAdES digital signature on one or more of
        // the digests passed in the digestDocumentsHolder parameter.
        Task<DssDocument> SignDocumentsAsync(
            DigestDocumentsHolder digestDocumentsHolder,
            X509Certificate2 signingCertificate,
            OutputDisposition outputDisposition = null,
            CancellationToken cancellationToken = default(CancellationToken),
            ICreateSignatureProgress progress = null
        );

        // Retrieves results on the validity of the digital XAdES signature contained
        // in the XAdESSignatureHolder passed in the xadesSignatureHolder parameter
        Task<IEnumerable<SimpleReport>> ValidateSignatureAsync(
            XAdESSignatureHolder xadesSignatureHolder,
            CancellationToken cancellationToken = default(CancellationToken),
            IValidateSignatureProgress progress = null
        );
    }
}
