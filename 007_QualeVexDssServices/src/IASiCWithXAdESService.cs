/*
 * Declares the service contract for ASiC containers holding XAdES signatures. Besides the
 * inherited signing and validation of Graph DriveItems by reference, it signs and validates
 * documents passed directly as a DssDocument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
    public interface IASiCWithXAdESService : IGraphDriveItemSigner, IGraphDriveItemValidator
    {
        Task<DssDocument> SignDocumentAsync(
            DssDocument document,
            X509Certificate2 signingCertificate,
            OutputDisposition outputDisposition = null,
            CancellationToken cancellationToken = default(CancellationToken),
            ICreateSignatureProgress progress = null
        );

        /// <summary>
        /// Validates a signed container and returns a sequence of SimpleReport values rather than a
        /// single report.
        /// </summary>
        Task<IEnumerable<SimpleReport>> ValidateSignatureAsync(
            DssDocument container,
            CancellationToken cancellationToken = default(CancellationToken),
            IValidateSignatureProgress progress = null
        );
    }
}
