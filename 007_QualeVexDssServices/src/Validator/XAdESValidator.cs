/*
 * Validates XAdES signatures over the duplex validation stream, given either a drive item link or
 * a signature holder packed as Digest input. Both public overloads build ValidationParameters with
 * the trusted certificates and hand them to one private overload, which sends a single
 * CallInitiated message, closes the request side and reads the simple reports through
 * ReceiveReports.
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

// This class contains all logic related to validating XAdES signatures.
internal class XAdESValidator : AbstractValidator
{
    public XAdESValidator(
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
            SignatureType = SignatureType.Xades,
            TrustedCertificates = { CertificateHelper.ToByteStrings(TrustedCertificates) },
            Payload = Any.Pack(graphDriveItem)
        };
        return await ValidateSignatureAsync(validationParameters).ConfigureAwait(false);
    }

    /// <summary>
    /// The holder travels as the parameters' payload under InputType.Digest rather than Link.
    /// </summary>
    public async Task<IEnumerable<QualeVex.Dss.Services.SimpleReport>> ValidateSignatureAsync(XAdESSignatureHolder xadesSignatureHolder)
    {
        var validationParameters = new ValidationParameters
        {
            InputType = InputType.Digest,
            SignatureType = SignatureType.Xades,
            TrustedCertificates = { CertificateHelper.ToByteStrings(TrustedCertificates) },
            Payload = Any.Pack(xadesSignatureHolder)
        };
        return await ValidateSignatureAsync(validationParameters).ConfigureAwait(false);
    }

    /// <summary>
    /// Taking IMessage lets either parameter set be packed into Any; the request stream is
    /// completed before reading because no further input is sent, and each ReportProvided response
    /// adds one report to the result.
    /// </summary>
    private async Task<IEnumerable<QualeVex.Dss.Services.SimpleReport>> ValidateSignatureAsync(IMessage validationParameters)
    {
        var request = new ValidateSignatureRequest
        {
            State = ValidateSignatureRequest.Types.State.CallInitiated,
            Payload = Any.Pack(validationParameters)
        };
        await Call.RequestStream.WriteAsync(request).ConfigureAwait(false);
        await Call.RequestStream.CompleteAsync().ConfigureAwait(false);
        Progress.Report(request);
        return await ReceiveReports().ConfigureAwait(false);
    }
}
