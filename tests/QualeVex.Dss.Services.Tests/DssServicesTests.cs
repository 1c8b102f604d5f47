using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using QualeVex.Dss.Services;
using QualeVex.Dss.V1;
using Xunit;

namespace QualeVex.Dss.Services.Tests
{
	// Starts the DSS server stand-in on a free loopback port with an empty drive folder.
	public sealed class DssServerFixture : IDisposable
	{
		public readonly string DriveRoot = Path.Combine(Path.GetTempPath(), "dss-" + Guid.NewGuid().ToString("N"));
		private readonly Server _server;
		private readonly Channel _channel;
		public readonly SignatureService.SignatureServiceClient Client;

		public DssServerFixture()
		{
			Directory.CreateDirectory(Path.Combine(DriveRoot, "drive1"));
			_server = DssServer.Program.Start(0, DriveRoot);
			_channel = new Channel("127.0.0.1", _server.Ports.Single().BoundPort, ChannelCredentials.Insecure);
			Client = new SignatureService.SignatureServiceClient(_channel);
		}

		public void Dispose()
		{
			_channel.ShutdownAsync().Wait();
			_server.ShutdownAsync().Wait();
			Directory.Delete(DriveRoot, true);
		}
	}

	public class DssServicesTests : IClassFixture<DssServerFixture>
	{
		private readonly DssServerFixture _dss;

		public DssServicesTests(DssServerFixture dss)
		{
			_dss = dss;
		}

		// A certificate with its RSA private key, signed with the given BouncyCastle algorithm under the name of a
		// "Test CA" that is nowhere, so the chain is the certificate alone.
		private static X509Certificate2 Certificate(string algorithm, int validFromDays = -1, int validToDays = 1)
		{
			var generator = new RsaKeyPairGenerator();
			generator.Init(new KeyGenerationParameters(new SecureRandom(), 1280));
			var keys = generator.GenerateKeyPair();
			var name = new X509Name("CN=Test Signer");
			var builder = new X509V3CertificateGenerator();
			builder.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
			builder.SetIssuerDN(new X509Name("CN=Test CA"));
			builder.SetSubjectDN(name);
			builder.SetNotBefore(DateTime.UtcNow.AddDays(validFromDays));
			builder.SetNotAfter(DateTime.UtcNow.AddDays(validToDays));
			builder.SetPublicKey(keys.Public);
			var certificate = builder.Generate(new Asn1SignatureFactory(algorithm, keys.Private));
			var store = new Pkcs12StoreBuilder().Build();
			store.SetKeyEntry("signer", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
			using (var pfx = new MemoryStream())
			{
				store.Save(pfx, "pw".ToCharArray(), new SecureRandom());
				return new X509Certificate2(pfx.ToArray(), "pw", X509KeyStorageFlags.Exportable);
			}
		}

		private static DigestDocument Digest(string name, byte[] content) => new DigestDocument
		{
			Name = name,
			DigestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256",
			DigestValue = ByteString.CopyFrom(SHA256.Create().ComputeHash(content))
		};

		[Fact]
		public async Task XAdES_signs_digests_with_the_certificates_hash_and_validates_the_signature()
		{
			// SHA384WithRSA: the client looks SHA-384 up in BouncyCastle's table; the server checks the value with it.
			var service = new XAdESService(_dss.Client);
			var content = System.Text.Encoding.UTF8.GetBytes("contract text");
			var holder = new DigestDocumentsHolder { Documents = { Digest("contract.txt", content) } };

			var signed = await service.SignDocumentsAsync(holder, Certificate("SHA384WITHRSA"));

			Assert.Equal("contract-xades.xml", signed.Name);
			Assert.Contains("rsa-sha384", System.Text.Encoding.UTF8.GetString(signed.Content));
			var signature = new Document { Name = signed.Name, Content = ByteString.CopyFrom(signed.Content) };
			var report = (await service.ValidateSignatureAsync(new XAdESSignatureHolder { Signature = signature, Documents = { Digest("contract.txt", content) } })).Single();
			Assert.Equal("contract-xades.xml", report.DocumentName);
			var result = report.Signatures.Single();
			Assert.Equal("Test Signer", result.SignedBy);
			Assert.Equal("contract.txt", result.SignatureScopes.Single().Name);
			// The chain's root is not among the user's trusted roots.
			Assert.Equal("INDETERMINATE", result.Indication);
			Assert.Equal("NO_CERTIFICATE_CHAIN_FOUND", result.SubIndication);
			Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), result.SigningDate);

			var other = await service.ValidateSignatureAsync(new XAdESSignatureHolder { Signature = signature, Documents = { Digest("contract.txt", new byte[] { 1 }) } });
			Assert.Equal(("TOTAL_FAILED", "HASH_FAILURE"), (other.Single().Signatures.Single().Indication, other.Single().Signatures.Single().SubIndication));
		}

		[Fact]
		public async Task ASiC_signs_a_document_in_chunks_and_validates_the_container()
		{
			var service = new ASiCWithXAdESService(_dss.Client);
			var content = Enumerable.Range(0, 150000).Select(i => (byte)i).ToArray();

			var container = await service.SignDocumentAsync(new DssDocument("data.bin", content), Certificate("SHA256WITHRSA"));

			Assert.Equal("data.asice", container.Name);
			using (var zip = new ZipArchive(new MemoryStream(container.Content)))
			using (var stored = new MemoryStream())
			{
				zip.GetEntry("data.bin")!.Open().CopyTo(stored);
				Assert.Equal(content, stored.ToArray());
			}
			var report = (await service.ValidateSignatureAsync(container)).Single();
			Assert.Equal("ASiC-E", report.ContainerType);
			Assert.Equal("META-INF/signatures.xml", report.Signatures.Single().Filename);
			Assert.Equal("data.bin", report.Signatures.Single().SignatureScopes.Single().Name);
			Assert.Equal("NO_CERTIFICATE_CHAIN_FOUND", report.Signatures.Single().SubIndication);

			// The server's error state (not a container) raises its status rather than giving no reports.
			var error = await Assert.ThrowsAsync<DssServiceException>(() => service.ValidateSignatureAsync(new DssDocument("note.txt", new byte[] { 1, 2, 3 })));
			Assert.Equal(400, error.Status.Code);
		}

		[Fact]
		public async Task Drive_items_are_signed_and_validated_by_reference()
		{
			File.WriteAllText(Path.Combine(_dss.DriveRoot, "drive1", "offer.docx"), "offer");
			var service = new ASiCWithXAdESService(_dss.Client);

			var signed = await service.SignDriveItemAsync(new GraphDriveItem { DriveId = "drive1", ItemId = "offer.docx" },
				Certificate("SHA256WITHRSA"), new OutputDisposition { FileContentIncluded = false });

			Assert.Equal("offer.asice", signed.Name);
			Assert.Empty(signed.Content);
			var report = (await service.ValidateDriveItemAsync(new GraphDriveItem { DriveId = "drive1", ItemId = "offer.asice" })).Single();
			Assert.Equal("offer.docx", report.Signatures.Single().SignatureScopes.Single().Name);

			var missing = await Assert.ThrowsAsync<DssServiceException>(() => new XAdESService(_dss.Client)
				.SignDriveItemAsync(new GraphDriveItem { DriveId = "drive1", ItemId = "absent.docx" }, Certificate("SHA256WITHRSA")));
			Assert.Equal(404, missing.Status.Code);
		}

		[Fact]
		public async Task A_refused_signer_raises_ForbiddenException()
		{
			var expired = Certificate("SHA256WITHRSA", -10, -1);
			var holder = new DigestDocumentsHolder { Documents = { Digest("a.txt", new byte[] { 1 }) } };

			var e = await Assert.ThrowsAsync<ForbiddenException>(() => new XAdESService(_dss.Client).SignDocumentsAsync(holder, expired));

			Assert.Equal(403, e.Status.Code);
			Assert.Equal("CN=Test Signer", e.ForbiddenDetails.Subject);
		}

		// The signer's hash and padding choice, taken on its own: on Mono a PSS-signed certificate cannot get through
		// X509Chain (it does not know the PSS OID), so the whole exchange cannot show the PSS branch.
		private static byte[] SignData(X509Certificate2 certificate, byte[] data)
		{
			var call = new AsyncDuplexStreamingCall<CreateSignatureRequest, CreateSignatureResponse>(null, null, null, null, null, () => { });
			var signer = Activator.CreateInstance(typeof(XAdESService).Assembly.GetType("QualeVex.Dss.Services.Signer.XAdESSigner"),
				call, certificate, null, default(System.Threading.CancellationToken), null);
			try
			{
				return (byte[])signer.GetType().BaseType.GetMethod("SignData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(signer, new object[] { data });
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		[Fact]
		public void The_signing_algorithm_follows_the_certificates_signature_algorithm()
		{
			var data = new byte[] { 1, 2, 3 };
			var pkcs1 = Certificate("SHA512WITHRSA");
			Assert.True(pkcs1.GetRSAPublicKey().VerifyData(data, SignData(pkcs1, data), HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1));

			// PSS padding is chosen; Mono's RSA has none, so here the choice shows as the platform refusing it.
			var e = Assert.Throws<CryptographicException>(() => SignData(Certificate("SHA512WITHRSAANDMGF1"), data));
			Assert.Contains("padding", e.Message);
		}
	}
}
