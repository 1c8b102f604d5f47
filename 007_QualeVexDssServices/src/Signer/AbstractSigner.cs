using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using QualeVex.Dss.V1;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Org.BouncyCastle.Cms;

namespace QualeVex.Dss.Services.Signer;

// Utility class containing methods that are shared between the signer implementations.
internal abstract class AbstractSigner
{
    protected readonly IClientStreamWriter<CreateSignatureRequest> RequestStream;
    private readonly X509Certificate2 _signingCertificate;
    private readonly OutputDisposition _outputDisposition;
    private readonly CancellationToken _cancellationToken;
    private readonly ICreateSignatureProgress _progress;
    private readonly IAsyncStreamReader<CreateSignatureResponse> _responseStream;

    /// <summary>
    /// Without an output disposition the signed file content is included in the result; without
    /// progress a no-op reporter is used.
    /// </summary>
    protected AbstractSigner(
        AsyncDuplexStreamingCall<CreateSignatureRequest, CreateSignatureResponse> call,
        X509Certificate2 signingCertificate,
        OutputDisposition? outputDisposition,
        CancellationToken cancellationToken,
        ICreateSignatureProgress? progress)
    {
        if (call == null) throw new ArgumentNullException(nameof(call));
        RequestStream = call.RequestStream;
        _responseStream = call.ResponseStream;
        _signingCertificate = signingCertificate ?? throw new ArgumentNullException(nameof(signingCertificate));
        _outputDisposition = outputDisposition ?? new OutputDisposition { FileContentIncluded = true };
        _cancellationToken = cancellationToken;
        _progress = progress ?? new NoOpCreateSignatureProgress();
    }

    /// <summary>
    /// Utility method used by sub classes to initiate the call to the DSS service.
    /// </summary>
    /// <param name="inputType">The type of input data.</param>
    /// <param name="signatureType">The type of document to create.</param>
    /// <param name="driveItem">The drive item to sign.</param>
    protected async Task InitiateCall(InputType inputType, SignatureType signatureType, GraphDriveItem? driveItem = default, DigestDocumentsHolder? digestDocumentsHolder = default)
    {
        // The signing certificate's chain is always sent, whatever the input type.
        var signatureParameters = new SignatureParameters
        {
            InputType = inputType,
            SignatureType = signatureType,
            OutputDisposition = _outputDisposition,
            CertificateChain = { FromCertificates(CertificateHelper.GetCertificateChain(_signingCertificate)) }
        };
        // Link needs a drive item and Digest needs a holder; Data and Unspecified send no payload;
        // any other value throws before anything is written.
        switch (inputType)
        {
            case InputType.Link:
                if (driveItem == null) throw new ArgumentNullException(nameof(driveItem));
                signatureParameters.Payload = Any.Pack(driveItem);
                break;
            case InputType.Digest:
                if (digestDocumentsHolder == null) throw new ArgumentNullException(nameof(digestDocumentsHolder));
                signatureParameters.Payload = Any.Pack(digestDocumentsHolder);
                break;
            case InputType.Unspecified:
            case InputType.Data:
                break;
            default:
            {
                throw new ArgumentOutOfRangeException(nameof(inputType), inputType, null);
            }
        }
        var initiateMessage = new CreateSignatureRequest
        {
            State = CreateSignatureRequest.Types.State.CallInitiated,
            Payload = Any.Pack(signatureParameters)
        };
        await RequestStream.WriteAsync(initiateMessage).ConfigureAwait(false);
        _progress.Report(initiateMessage);
    }

    /// <summary>
    /// Utility method used by sub classes to first receive the all data to sign and then send it to the DSS service.
    /// When that step is completed it will wait and receive the result.
    /// </summary>
    /// <returns>A DssDocument instance with the resulting signed document.</returns>
    protected async Task<DssDocument> SignDataAndReceiveResultAsync()
    {
        // Receive data to sign
        var data = await ReceiveDataToSignAsync().ConfigureAwait(false);
        // Sign the data
        var signatureValue = this.SignData(data);
        // Send the signature value
        await SendSignatureValueAsync(signatureValue).ConfigureAwait(false);
        // Signal that the last message has been sent
        await RequestStream.CompleteAsync().ConfigureAwait(false);

        // Receive the result
        return await ReceiveResultAsync().ConfigureAwait(false);
    }

    // Receives the data to sign
    private async Task<byte[]> ReceiveDataToSignAsync()
    {
        // Download notices are skipped until data to sign arrives; the first DataToSign ends the
        // loop, and a stream that ends first throws.
        while (await _responseStream.MoveNext(_cancellationToken).ConfigureAwait(false))
        {
            var response = _responseStream.Current;
            _progress.Report(response);
            // Errors are checked before the state so a server error becomes a typed exception
            // rather than an invalid state.
            HandleErrorResponse(response);
            switch (response.State)
            {
                case CreateSignatureResponse.Types.State.DataToSignProvided:
                    var dataToSign = response.Payload.Unpack<DataToSign>();
                    return dataToSign.Data.ToByteArray();
                default:
                    throw new Exception($"Received response with invalid state: '{response.State}'.");
                case CreateSignatureResponse.Types.State.GraphDriveItemDownloaded:
                    continue;
            }
        }
        throw new Exception("Did not receive data to sign.");
    }

    private static void HandleErrorResponse(CreateSignatureResponse response)
    {
        if (response.State != CreateSignatureResponse.Types.State.Error)
            return;

        var status = response.Payload.Unpack<V1.Status>();
        // Status 403 becomes ForbiddenException; every other code becomes DssServiceException
        // carrying the status.
        if (status.Code == 403)
            throw new ForbiddenException(status);
        throw new DssServiceException(status);
    }

    private byte[] SignData(byte[] data)
    {
        // Get the private key from the signing certificate
        var key = _signingCertificate.GetRSAPrivateKey();
        // Set the hash algorithm based on signature algorithm's OID value the certificate
        HashAlgorithmName hashAlgorithm;
        // The choice rests on the certificate's signature algorithm OID: the RSASSA-PSS OID signs
        // with SHA-512 and PSS padding, any other OID uses PKCS#1 v1.5 with a looked-up hash.
        var oid = _signingCertificate.SignatureAlgorithm.Value;
        // SHA-512 with RSASSA-PSS
        if (oid == "1.2.840.113549.1.1.10")
        {
            // For SHA-512 with RSASSA-PSS, use SHA-512 for hashing and PSS padding
            hashAlgorithm = HashAlgorithmName.SHA512;
            return key!.SignData(data, hashAlgorithm, RSASignaturePadding.Pss);
        }
        else
        {
            hashAlgorithm = GetHashAlgorithmName(_signingCertificate);
            return key!.SignData(data, hashAlgorithm, RSASignaturePadding.Pkcs1);
        }
    }

    private async Task SendSignatureValueAsync(byte[] signatureValue)
    {
        var signatureValueMessage = new CreateSignatureRequest
        {
            State = CreateSignatureRequest.Types.State.SignatureValueProvided,
            Payload = Any.Pack(new SignatureValue { Value = ByteString.CopyFrom(signatureValue) })
        };
        await RequestStream.WriteAsync(signatureValueMessage).ConfigureAwait(false);
        _progress.Report(signatureValueMessage);
    }

    private async Task<DssDocument> ReceiveResultAsync()
    {
        string? name = null;
        var content = new System.Collections.Generic.List<byte>();
        // Reading stops at the end of the stream or at the first response without a payload.
        while (await _responseStream.MoveNext(_cancellationToken) && _responseStream.Current.Payload != null)
        {
            var response = _responseStream.Current;
            _progress.Report(response);
            HandleErrorResponse(_responseStream.Current);
            switch (_responseStream.Current.State)
            {
                case CreateSignatureResponse.Types.State.SignatureDocumentChunkProvided:
                case CreateSignatureResponse.Types.State.SignatureDocumentProvided:
                    var resultChunk = response.Payload.Unpack<Document>();
                    // The name comes from the first document message; the content of every message
                    // is appended in arrival order.
                    if (name == null) name = resultChunk.Name;
                    content.AddRange(resultChunk.Content.ToByteArray());
                    break;
                // Upload notices carry no content.
                case CreateSignatureResponse.Types.State.GraphDriveItemUploaded:
                    continue;
                default:
                    throw new Exception($"Invalid state: '{response.State}'.");
            }
        }
        // Reached when no document message arrived at all.
        if (name == null)
        {
            throw new Exception("No container data received: Name is null");
        }
        return new DssDocument(name, content.ToArray());
    }

    /// <summary>
    /// Each certificate is exported as DER bytes, keeping the chain order.
    /// </summary>
    private static IEnumerable<ByteString> FromCertificates(IEnumerable<X509Certificate2> certificateChain)
    {
        return certificateChain
            .Select(certificate => certificate.Export(X509ContentType.Cert))
            .Select(ByteString.CopyFrom)
            .ToList();
    }

    /// <summary>
    /// Get the hash algorithm name based on the signature algorithm in the certificate
    /// </summary>
    private static HashAlgorithmName GetHashAlgorithmName(X509Certificate2 certificate)
    {
        var signatureAlgorithm = certificate.SignatureAlgorithm.Value;

        // Needed reflection to retrieve "CmsSignedHelper.digestAlgs"  dictionary, because it is internal
        var cmsSignedHelperType = typeof(CmsSignedData).Assembly.GetType("Org.BouncyCastle.Cms.CmsSignedHelper");
        var digestAlgsField = cmsSignedHelperType!.GetField("digestAlgs", BindingFlags.NonPublic | BindingFlags.Static);
        var digestAlgs = (System.Collections.IDictionary?)digestAlgsField?.GetValue(null);

        if (digestAlgs == null)
        {
            // Fallback to SHA256 if digest algorithms dictionary cannot be accessed
            return HashAlgorithmName.SHA256;
        }

        // Return SHA-256 if OID is not found
        var hashAlgorithmName = digestAlgs.Contains(signatureAlgorithm) ? (string)digestAlgs[signatureAlgorithm]! : HashAlgorithmName.SHA256.Name;
        // The mapped string is used as the hash name as it stands; OIDs missing from the map use
        // SHA-256.
        return new HashAlgorithmName(hashAlgorithmName!);
    }
}
