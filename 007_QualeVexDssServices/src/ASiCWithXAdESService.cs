using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace QualeVex.Dss.Services;

/// <summary>
/// Each operation opens its own duplex gRPC call and hands it to the ASiC with XAdES signer or
/// validator; the using declaration disposes the call when the method returns.
/// </summary>
public class ASiCWithXAdESService : IASiCWithXAdESService
{
    private readonly V1.SignatureService.SignatureServiceClient _client;
    private readonly Grpc.Core.Metadata? _headers;

    public ASiCWithXAdESService(V1.SignatureService.SignatureServiceClient client, Grpc.Core.Metadata? headers = null)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _headers = headers;
    }

    public async Task<DssDocument> SignDocumentAsync(
        DssDocument document,
        X509Certificate2 signingCertificate,
        V1.OutputDisposition? outputDisposition = default,
        CancellationToken cancellationToken = default,
        ICreateSignatureProgress? progress = default)
    {
        if (document == null) throw new ArgumentNullException(nameof(document));
        if (signingCertificate == null) throw new ArgumentNullException(nameof(signingCertificate));

        using var call = _client.CreateSignature(_headers, default(DateTime?), cancellationToken);
        try
        {
            var handler = new Signer.ASiCWithXAdESSigner(call, signingCertificate, outputDisposition, cancellationToken, progress);
            return await handler.SignDocumentAsync(document).ConfigureAwait(false);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }

    public async Task<DssDocument> SignDriveItemAsync(
        V1.GraphDriveItem driveItem,
        X509Certificate2 signingCertificate,
        V1.OutputDisposition? outputDisposition = default,
        CancellationToken cancellationToken = default,
        ICreateSignatureProgress? progress = default)
    {
        using var call = _client.CreateSignature(_headers, default(DateTime?), cancellationToken);
        try
        {
            var handler = new Signer.ASiCWithXAdESSigner(call, signingCertificate, outputDisposition, cancellationToken, progress);
            return await handler.SignDriveItemAsync(driveItem).ConfigureAwait(false);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }

    public async Task<System.Collections.Generic.IEnumerable<SimpleReport>> ValidateSignatureAsync(
        DssDocument container,
        CancellationToken cancellationToken = default,
        IValidateSignatureProgress? progress = default)
    {
        if (container == null) throw new ArgumentNullException(nameof(container));

        using var call = _client.ValidateSignature(_headers, default(DateTime?), default(CancellationToken));
        try
        {
            var trustedCertificates = CertificateHelper.GetTrustedRootCertificateAuthorities();
            var validator = new Validator.ASiCWithXAdESValidator(call, trustedCertificates, cancellationToken, progress);
            return await validator.ValidateSignatureAsync(container).ConfigureAwait(false);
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

        using var call = _client.ValidateSignature(_headers, default(DateTime?), default(CancellationToken));
        try
        {
            var trustedCertificates = CertificateHelper.GetTrustedRootCertificateAuthorities();
            var validator = new Validator.ASiCWithXAdESValidator(call, trustedCertificates, cancellationToken, progress);
            return await validator.ValidateSignatureAsync(driveItem).ConfigureAwait(false);
        }
        catch (Grpc.Core.RpcException e) when (e.StatusCode == Grpc.Core.StatusCode.Cancelled)
        {
            throw new OperationCanceledException(e.Message, e);
        }
    }
}
