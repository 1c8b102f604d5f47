/*
 * Declares one asynchronous operation that signs a Graph DriveItem referenced by link and returns
 * the signed result as a DssDocument.
 */
using System.Threading.Tasks;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
    // Service contract for signing a Microsoft Graph DriveItem by reference.
    public interface IGraphDriveItemSigner
    {
        /// <summary>
        /// The output disposition, cancellation token and progress callback are all optional.
        /// </summary>
        Task<DssDocument> SignDriveItemAsync(
            GraphDriveItem driveItem,
            X509Certificate2 signingCertificate,
            OutputDisposition outputDisposition = null,
            CancellationToken cancellationToken = default(CancellationToken),
            ICreateSignatureProgress progress = null
        );
    }
}
