/*
 * Public entry point for XAdES signing and validation over a gRPC SignatureService client. Each
 * method opens one duplex call with the optional headers given at construction, hands it to a
 * one-shot XAdESSigner or XAdESValidator that runs the message exchange, and disposes the call
 * when done. A gRPC Cancelled status is rethrown as OperationCanceledException with the
 * RpcException kept as the inner exception, so callers handle cancellation the usual .NET way.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace QualeVex.Dss.Services;

public class XAdESService : IXAdESService, IGraphDriveItemSigner, IGraphDriveItemValidator
{
    private readonly V1.SignatureService.SignatureServiceClient _client;
    private readonly Grpc.Core.Metadata? _headers;

    public XAdESService(V1.SignatureService.SignatureServiceClient client, Grpc.Core.Metadata? headers = null)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _headers = headers;
    }

    public async Task<DssDocument> SignDriveItemAsync(
        V1.GraphDriveItem driveItem,
        X509Certificate2 signingCertificate,
        V1.OutputDisposition? outputDisposition = default,
        CancellationToken cancellationToken = default,
        ICreateSignatureProgress? progress = default)
    {
        // The token is passed to the call itself, so cancelling aborts the stream and surfaces as
        // the Cancelled RpcException caught below; the call is disposed at method exit whatever
        // the outcome.
        using var call = _client.CreateSignature(_headers, default(DateTime?), cancellationToken);
        try
        {
            var handler = new Signer.XAdESSigner(call, signingCertificate, outputDisposition, cancellationToken, progress);
            return await handler.SignDriveItemAsync(driveItem).ConfigureAwait(false);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }

    public async Task<System.Collections.Generic.IEnumerable<SimpleReport>> ValidateDriveItemAsync(
        V1.GraphDriveItem driveItem,
        CancellationToken cancellationToken = default,
        IValidateSignatureProgress? progress = default)
    {
        if (driveItem == null) throw new ArgumentNullException(nameof(driveItem));
        // Here the call gets no token; cancellation reaches the exchange only through the
        // validator, whose ReceiveReports passes the token to each MoveNext.
        using var call = _client.ValidateSignature(_headers, default(DateTime?), default(CancellationToken));
        try
        {
            // The trusted roots are looked up on every call and sent with the validation
            // parameters.
            var trustedCertificates = CertificateHelper.GetTrustedRootCertificateAuthorities();
            var validator = new Validator.XAdESValidator(call, trustedCertificates, cancellationToken, progress);
            return await validator.ValidateSignatureAsync(driveItem).ConfigureAwait(false);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }

    public async Task<DssDocument> SignDocumentsAsync(
        V1.DigestDocumentsHolder digestDocumentsHolder,
        X509Certificate2 signingCertificate,
        V1.OutputDisposition? outputDisposition = default,
        CancellationToken cancellationToken = default,
        ICreateSignatureProgress? progress = default)
    {
        // Both arguments are checked before a call is opened, so a null input never starts a
        // stream.
        if (digestDocumentsHolder == null) throw new ArgumentNullException(nameof(digestDocumentsHolder));
        if (signingCertificate == null) throw new ArgumentNullException(nameof(signingCertificate));

        using var call = _client.CreateSignature(_headers, default(DateTime?), cancellationToken);
        try
        {
            var handler = new Signer.XAdESSigner(call, signingCertificate, outputDisposition, cancellationToken, progress);
            return await handler.SignDocumentsAsync(digestDocumentsHolder);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }

    public async Task<System.Collections.Generic.IEnumerable<SimpleReport>> ValidateSignatureAsync(
        V1.XAdESSignatureHolder xadesSignatureHolder,
        CancellationToken cancellationToken = default,
        IValidateSignatureProgress? progress = default)
    {
        if (xadesSignatureHolder == null) throw new ArgumentNullException(nameof(xadesSignatureHolder));

        // The holder is validated as Digest input by XAdESValidator, with the token again given
        // only to the validator.
        using var call = _client.ValidateSignature(_headers, default(DateTime?), default(CancellationToken));
        try
        {
            var trustedCertificates = CertificateHelper.GetTrustedRootCertificateAuthorities();
            var validator = new Validator.XAdESValidator(call, trustedCertificates, cancellationToken, progress);
            return await validator.ValidateSignatureAsync(xadesSignatureHolder).ConfigureAwait(false);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }
}
