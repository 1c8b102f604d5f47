using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
    // Service contract for validating the digital signatures of a digital document
    // contained in a Microsoft Graph DriveItem by reference.
    public interface IGraphDriveItemValidator
    {
        /// <summary>
        /// Validates the item by reference and returns one SimpleReport per signature found.
        /// </summary>
        Task<IEnumerable<SimpleReport>> ValidateDriveItemAsync(
            GraphDriveItem driveItem,
            CancellationToken cancellationToken = default(CancellationToken),
            IValidateSignatureProgress progress = null
        );
    }
}
