/*
 * Validates ASiC containers with XAdES signatures over the duplex validation stream, either by
 * passing a drive item link or by uploading the container bytes itself. Both paths send a
 * CallInitiated message carrying the validation parameters and the trusted certificates, close the
 * request side, and then collect the simple reports through the shared ReceiveReports loop. For
 * uploaded bytes the container goes between the initiating message and completion as a run of 64
 * KiB ContainerChunkProvided messages followed by a ContainerProvided marker.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using QualeVex.Dss.V1;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace QualeVex.Dss.Services.Validator;

// This class contains all logic related to validating ASiC with XAdES signatures.
internal class ASiCWithXAdESValidator : AbstractValidator
{
    public ASiCWithXAdESValidator(
        AsyncDuplexStreamingCall<ValidateSignatureRequest, ValidateSignatureResponse> call,
        IEnumerable<X509Certificate2> trustedCertificates,
        CancellationToken cancellationToken = default,
        IValidateSignatureProgress? progress = null)
        : base(call, trustedCertificates, cancellationToken, progress)
    { }

    public async Task<IEnumerable<QualeVex.Dss.Services.SimpleReport>> ValidateSignatureAsync(GraphDriveItem graphDriveItem)
    {
        var validationParameters = new ValidationParameters
        {
            InputType = InputType.Link,
            SignatureType = SignatureType.AsicWithXades,
            TrustedCertificates = { CertificateHelper.ToByteStrings(TrustedCertificates) },
            Payload = Any.Pack(graphDriveItem)
        };
        var request = new ValidateSignatureRequest
        {
            State = ValidateSignatureRequest.Types.State.CallInitiated,
            Payload = Any.Pack(validationParameters)
        };
        await Call.RequestStream.WriteAsync(request).ConfigureAwait(false);
        // Closing the request side right after the single message tells the server no more input
        // follows; reports are then read until the server ends the stream.
        await Call.RequestStream.CompleteAsync().ConfigureAwait(false);
        Progress.Report(request);
        return await ReceiveReports().ConfigureAwait(false);
    }

    public async Task<IEnumerable<QualeVex.Dss.Services.SimpleReport>> ValidateSignatureAsync(DssDocument container)
    {
        var validationParameters = new ValidationParameters
        {
            InputType = InputType.Data,
            SignatureType = SignatureType.AsicWithXades,
            TrustedCertificates = { CertificateHelper.ToByteStrings(TrustedCertificates) }
        };
        var request = new ValidateSignatureRequest
        {
            State = ValidateSignatureRequest.Types.State.CallInitiated,
            Payload = Any.Pack(validationParameters)
        };
        await Call.RequestStream.WriteAsync(request).ConfigureAwait(false);
        Progress.Report(request);
        // Chunks must follow CallInitiated and precede CompleteAsync, since nothing can be written
        // once the request side is closed.
        await SendContainerAsync(container).ConfigureAwait(false);
        await Call.RequestStream.CompleteAsync().ConfigureAwait(false);
        return await ReceiveReports().ConfigureAwait(false);
    }

    // Send the container in 64 KiB chunks
    private async Task SendContainerAsync(DssDocument container)
    {
        var chunkSize = 64 * 1024; // 64 KiB

        var currentOffset = 0;
        // Each pass sends the smaller of 64 KiB and the remaining bytes: 150000 bytes go as 65536,
        // 65536 and 18928, and an empty container sends no chunk, only the final marker.
        while (currentOffset < container.Content.Length)
        {
            // Calculate the offset of the next chunk
            var nextOffset = currentOffset + chunkSize;
            // Find the chunk size
            var nextChunkSize = nextOffset <= container.Content.Length
                ? chunkSize
                : chunkSize - (nextOffset - container.Content.Length);
            // Only the first chunk carries the document name; later chunks send an empty name.
            var protoDocument = new Document
            {
                Name = currentOffset == 0 ? container.Name : string.Empty,
                Content = ByteString.CopyFrom(container.Content, currentOffset, nextChunkSize)
            };
            var chunkMessage = new ValidateSignatureRequest
            {
                State = ValidateSignatureRequest.Types.State.ContainerChunkProvided,
                Payload = Any.Pack(protoDocument)
            };
            await Call.RequestStream.WriteAsync(chunkMessage).ConfigureAwait(false);
            Progress.Report(chunkMessage);
            currentOffset = nextOffset;
        }
        // The closing ContainerProvided message repeats the name with no content, marking the end
        // of the chunk run.
        var finalMessage = new ValidateSignatureRequest
        {
            State = ValidateSignatureRequest.Types.State.ContainerProvided,
            Payload = Any.Pack(new Document { Name = container.Name })
        };
        await Call.RequestStream.WriteAsync(finalMessage).ConfigureAwait(false);
        Progress.Report(finalMessage);
    }
}
