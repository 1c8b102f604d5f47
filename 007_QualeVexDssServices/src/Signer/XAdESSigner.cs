/*
 * Drives one bidirectional gRPC signing call that produces a XAdES signature, either over
 * precomputed digests or over a Graph DriveItem given by link. Both methods reject null input,
 * announce the input type through the base InitiateCall, and let SignDataAndReceiveResultAsync
 * complete the exchange.
 */
using System;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Grpc.Core;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services.Signer
{
    internal class XAdESSigner : AbstractSigner
    {
        private const SignatureType SignatureType = SignatureType.Xades;

        public XAdESSigner(
            AsyncDuplexStreamingCall<CreateSignatureRequest, CreateSignatureResponse> call,
            X509Certificate2 signingCertificate,
            OutputDisposition outputDisposition,
            System.Threading.CancellationToken cancellationToken,
            ICreateSignatureProgress progress
        ) : base(call, signingCertificate, outputDisposition, cancellationToken, progress)
        {
        }

        public async Task<DssDocument> SignDocumentsAsync(DigestDocumentsHolder digestDocumentsHolder)
        {
            if (digestDocumentsHolder == null)
            {
                throw new ArgumentNullException("digestDocumentsHolder");
            }

            // The holder is passed to InitiateCall itself, and no further content is sent before
            // the result is requested.
            await InitiateCall(InputType.Digest, SignatureType.Xades, null, digestDocumentsHolder).ConfigureAwait(false);

            return await SignDataAndReceiveResultAsync().ConfigureAwait(false);
        }

        // Signs a Microsoft Graph DriveItem by reference.
        public async Task<DssDocument> SignDriveItemAsync(GraphDriveItem driveItem)
        {
            // The null check runs before InitiateCall, so no message is written on the call when
            // the DriveItem is missing.
            if (driveItem == null)
            {
                throw new System.ArgumentNullException("driveItem");
            }

            await InitiateCall(InputType.Link, SignatureType.Xades, driveItem, null).ConfigureAwait(false);

            return await SignDataAndReceiveResultAsync().ConfigureAwait(false);
        }
    }
}
