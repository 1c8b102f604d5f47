using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using QualeVex.Dss.V1;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;

namespace QualeVex.Dss.Services.Validator;

// This class contains utility methods shared by the validator implementations.
internal abstract class AbstractValidator(
    AsyncDuplexStreamingCall<ValidateSignatureRequest, ValidateSignatureResponse> call,
    IEnumerable<X509Certificate2> trustedCertificates,
    CancellationToken cancellationToken = default,
    IValidateSignatureProgress? progress = null)
{
    /// <summary>
    /// The connection used to exchange messages with the DSS server.
    /// </summary>
    protected AsyncDuplexStreamingCall<ValidateSignatureRequest, ValidateSignatureResponse> Call { get; }
        = call ?? throw new System.ArgumentNullException(nameof(call));

    /// <summary>
    /// The trusted root CA certificates used when validating.
    /// </summary>
    protected IEnumerable<X509Certificate2> TrustedCertificates { get; } = trustedCertificates ?? throw new System.ArgumentNullException(nameof(trustedCertificates));

    /// <summary>
    /// Used only while waiting for the next response.
    /// </summary>
    protected CancellationToken CancellationToken { get; } = cancellationToken;

    /// <summary>
    /// An object reporting validation step change events.
    /// </summary>
    protected IValidateSignatureProgress Progress { get; } = progress ?? new NoOpValidateSignatureProgress();

    /// <summary>
    /// Receives responses from the DSS server.
    /// </summary>
    /// <returns>The returned validation simple report.</returns>
    protected async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<QualeVex.Dss.Services.SimpleReport>> ReceiveReports()
    {
        var reports = new System.Collections.Generic.List<QualeVex.Dss.Services.SimpleReport>();
        // Reports are gathered until the server closes the response stream.
        while (await Call.ResponseStream.MoveNext(CancellationToken).ConfigureAwait(false))
        {
            var response = Call.ResponseStream.Current;
            // Every response is reported to progress first, including errors.
            Progress.Report(response);

            switch (response.State)
            {
                case ValidateSignatureResponse.Types.State.ReportProvided:
                {
                    // Each ReportProvided message carries one report, so one validation can yield
                    // several SimpleReports.
                    var validationReport = response.Payload.Unpack<ValidationReport>();
                    var simpleReport = System.Xml.Linq.XElement.Parse(validationReport.SimpleReportXml);
                    reports.Add(new QualeVex.Dss.Services.SimpleReport(simpleReport));
                    break;
                }
                // An error stops validation with the server's status, as signing does.
                case ValidateSignatureResponse.Types.State.Error:
                    throw new QualeVex.Dss.Services.DssServiceException(response.Payload.Unpack<V1.Status>());
                // Any state not handled here stops validation with an exception.
                default:
                    throw new System.ArgumentOutOfRangeException();
                // Download notices only feed progress.
                case ValidateSignatureResponse.Types.State.GraphDriveItemDownloaded:
                    continue;
            }
        }
        return reports;
    }
}
