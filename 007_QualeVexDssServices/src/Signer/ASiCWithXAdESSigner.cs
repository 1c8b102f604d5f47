/*
 * Drives one bidirectional gRPC signing call that produces ASiC-with-XAdES output, from either
 * streamed document bytes or a Graph DriveItem link. Each public method first announces the input
 * and signature types through the base InitiateCall. It then streams content if there is any, and
 * lets the base SignDataAndReceiveResultAsync finish the exchange and return the signed
 * DssDocument. The call, certificate and options are given to the base class at construction and
 * are shared by whichever method runs.
 */
using System;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Grpc.Core;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services.Signer
{
    internal class ASiCWithXAdESSigner : AbstractSigner
    {
        private const SignatureType SignatureType = SignatureType.AsicWithXades;

        public ASiCWithXAdESSigner(
            AsyncDuplexStreamingCall<CreateSignatureRequest, CreateSignatureResponse> call,
            X509Certificate2 signingCertificate,
            OutputDisposition outputDisposition,
            System.Threading.CancellationToken cancellationToken,
            ICreateSignatureProgress progress
        ) : base(call, signingCertificate, outputDisposition, cancellationToken, progress)
        {
        }

        public async Task<DssDocument> SignDocumentAsync(DssDocument document)
        {
            // Announces Data input before any chunk is written, so the server knows the type of
            // input before the chunks that follow.
            await InitiateCall(InputType.Data, SignatureType.AsicWithXades, null, null).ConfigureAwait(false);

            await SendDocumentAsync(document.Name, document.Content).ConfigureAwait(false);

            return await SignDataAndReceiveResultAsync().ConfigureAwait(false);
        }

        // Signs a Microsoft Graph DriveItem by reference.
        public async Task<DssDocument> SignDriveItemAsync(GraphDriveItem driveItem)
        {
            // Send a message to the DSS to indicate that we are providing a link,
            // and which type of signature is being requested. This must be the first
            // message sent by the client to the server.
            await InitiateCall(InputType.Link, SignatureType.AsicWithXades, driveItem, null).ConfigureAwait(false);

            return await SignDataAndReceiveResultAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Splits the bytes into 65536-byte DocumentChunkProvided messages, then sends one
        /// DocumentProvided message that carries only the name. For an empty array the loop never
        /// runs, and only that closing message is written.
        /// </summary>
        private async Task SendDocumentAsync(string name, byte[] bytes)
        {
            int currentOffset = 0;
            int nextOffset = 0;

            while (currentOffset < bytes.Length)
            {
                nextOffset = currentOffset + 65536;

                // The last chunk holds only the remainder. For 150000 bytes, offsets 0 and 65536
                // send full chunks. At offset 131072, nextOffset is 196608, which gives 65536 -
                // 46608 = 18928 bytes.
                var nextChunkSize = (nextOffset <= bytes.Length)
                    ? 65536
                    : 65536 - (nextOffset - bytes.Length);

                // Only the first chunk carries the document name; later chunks send an empty name.
                var protoDocument = new Document
                {
                    Name = (currentOffset == 0) ? name : String.Empty,
                    Content = Google.Protobuf.ByteString.CopyFrom(bytes, currentOffset, nextChunkSize)
                };

                var chunkMessage = new Dss.V1.CreateSignatureRequest()
                {
                    State = CreateSignatureRequest.Types.State.DocumentChunkProvided,
                    Payload = Google.Protobuf.WellKnownTypes.Any.Pack(protoDocument),
                };

                await RequestStream.WriteAsync(chunkMessage).ConfigureAwait(false);

                currentOffset = nextOffset;
            }

            var finalMessage = new Dss.V1.CreateSignatureRequest()
            {
                State = CreateSignatureRequest.Types.State.DocumentProvided,
                Payload = Google.Protobuf.WellKnownTypes.Any.Pack(new Document() { Name = name })
            };

            await RequestStream.WriteAsync(finalMessage).ConfigureAwait(false);
        }
    }
}
