// Part of the DSS server stand-in (see Program.cs): the two duplex calls of qualevex.dss.v1.SignatureService.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using QualeVex.Dss.V1;
using Status = QualeVex.Dss.V1.Status;
using CompressionLevel = System.IO.Compression.CompressionLevel;
using CreateState = QualeVex.Dss.V1.CreateSignatureResponse.Types.State;
using ValidateState = QualeVex.Dss.V1.ValidateSignatureResponse.Types.State;

namespace DssServer
{
	public class SignatureServiceStandIn : SignatureService.SignatureServiceBase
	{
		private static readonly XNamespace Asic = "http://uri.etsi.org/02918/v1.2.1#";
		private const string SignaturesEntry = "META-INF/signatures.xml";
		private readonly string _driveRoot;

		public SignatureServiceStandIn(string driveRoot)
		{
			_driveRoot = driveRoot;
		}

		private string ItemPath(GraphDriveItem item) => Path.Combine(_driveRoot, item.DriveId, Path.GetFileName(item.ItemId));

		private static Status Error(int code, string message) => new Status { Code = code, Message = message };

		public override async Task CreateSignature(IAsyncStreamReader<CreateSignatureRequest> requests, IServerStreamWriter<CreateSignatureResponse> responses, ServerCallContext context)
		{
			Task Send(CreateState state, IMessage payload) => responses.WriteAsync(new CreateSignatureResponse { State = state, Payload = Any.Pack(payload) });

			if (!await requests.MoveNext() || requests.Current.State != CreateSignatureRequest.Types.State.CallInitiated)
			{
				await Send(CreateState.Error, Error(400, "The call must begin with CallInitiated."));
				return;
			}
			var parameters = requests.Current.Payload.Unpack<SignatureParameters>();
			var chain = parameters.CertificateChain.Select(c => new X509Certificate2(c.ToByteArray())).ToList();
			if (chain.Count == 0)
			{
				await Send(CreateState.Error, Error(400, "No certificate chain."));
				return;
			}
			if (DateTime.Now < chain[0].NotBefore || DateTime.Now > chain[0].NotAfter)
			{
				var refused = Error(403, "The signing certificate is not valid at this time.");
				refused.Details.Add(Any.Pack(new ForbiddenDetails { Reason = "certificate not valid", Subject = chain[0].Subject }));
				await Send(CreateState.Error, refused);
				return;
			}

			var documents = new List<(string Name, byte[] Content)>();
			var references = new List<(string Name, string Algorithm, byte[] Digest)>();
			GraphDriveItem? item = null;
			switch (parameters.InputType)
			{
				case InputType.Link:
					item = parameters.Payload.Unpack<GraphDriveItem>();
					if (!File.Exists(ItemPath(item)))
					{
						await Send(CreateState.Error, Error(404, "Drive item not found: " + item.ItemId));
						return;
					}
					documents.Add((item.ItemId, File.ReadAllBytes(ItemPath(item))));
					await Send(CreateState.GraphDriveItemDownloaded, item);
					break;
				case InputType.Digest:
					references.AddRange(parameters.Payload.Unpack<DigestDocumentsHolder>().Documents
						.Select(d => (d.Name, d.DigestAlgorithm, d.DigestValue.ToByteArray())));
					break;
				case InputType.Data:
					documents.Add(await ReadDocumentAsync(requests, CreateSignatureRequest.Types.State.DocumentProvided, r => r.State, r => r.Payload));
					break;
				default:
					await Send(CreateState.Error, Error(400, "Unsupported input type " + parameters.InputType));
					return;
			}
			references.AddRange(documents.Select(d => (d.Name, Xades.Sha256, Xades.Digest(Xades.Sha256, d.Content))));
			if (references.Count == 0)
			{
				await Send(CreateState.Error, Error(400, "Nothing to sign."));
				return;
			}

			var signature = Xades.Create(references, chain);
			await Send(CreateState.DataToSignProvided, new DataToSign { Data = ByteString.CopyFrom(Xades.Canonicalize(signature.Element(Xades.Ds + "SignedInfo")!)) });
			if (!await requests.MoveNext() || requests.Current.State != CreateSignatureRequest.Types.State.SignatureValueProvided)
			{
				await Send(CreateState.Error, Error(400, "Expected the signature value."));
				return;
			}
			if (!Xades.SetValue(signature, requests.Current.Payload.Unpack<SignatureValue>().Value.ToByteArray()))
			{
				await Send(CreateState.Error, Error(400, "The signature value does not verify with the signing certificate."));
				return;
			}

			var baseName = Path.GetFileNameWithoutExtension(references[0].Name);
			string name;
			byte[] content;
			if (parameters.SignatureType == SignatureType.Xades)
			{
				name = baseName + "-xades.xml";
				content = Encoding.UTF8.GetBytes(signature.ToString(SaveOptions.DisableFormatting));
			}
			else
			{
				var asics = parameters.SignatureType == SignatureType.AsicsWithXades;
				name = baseName + (asics ? ".asics" : ".asice");
				content = Container(asics ? "application/vnd.etsi.asic-s+zip" : "application/vnd.etsi.asic-e+zip", documents, signature);
			}
			if (item != null)
			{
				var uploaded = new GraphDriveItem { DriveId = item.DriveId, ItemId = name };
				File.WriteAllBytes(ItemPath(uploaded), content);
				await Send(CreateState.GraphDriveItemUploaded, uploaded);
			}
			if (parameters.OutputDisposition?.FileContentIncluded == true)
			{
				for (var offset = 0; offset < content.Length; offset += 65536)
					await Send(CreateState.SignatureDocumentChunkProvided, new Document
					{
						Name = name,
						Content = ByteString.CopyFrom(content, offset, Math.Min(65536, content.Length - offset))
					});
			}
			await Send(CreateState.SignatureDocumentProvided, new Document { Name = name });
		}

		private static byte[] Container(string mimeType, IEnumerable<(string Name, byte[] Content)> documents, XElement signature)
		{
			using (var stream = new MemoryStream())
			{
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
				{
					void Add(string entryName, byte[] bytes, CompressionLevel level)
					{
						using (var entry = zip.CreateEntry(entryName, level).Open()) entry.Write(bytes, 0, bytes.Length);
					}
					Add("mimetype", Encoding.ASCII.GetBytes(mimeType), CompressionLevel.NoCompression);
					foreach (var document in documents) Add(document.Name, document.Content, CompressionLevel.Optimal);
					var signatures = new XElement(Asic + "XAdESSignatures", new XAttribute(XNamespace.Xmlns + "asic", Asic), signature);
					Add(SignaturesEntry, Encoding.UTF8.GetBytes(signatures.ToString(SaveOptions.DisableFormatting)), CompressionLevel.Optimal);
				}
				return stream.ToArray();
			}
		}

		// Chunks up to the closing message; the name comes with the first chunk or the closing message.
		private static async Task<(string Name, byte[] Content)> ReadDocumentAsync<TRequest, TState>(IAsyncStreamReader<TRequest> requests,
			TState endState, Func<TRequest, TState> state, Func<TRequest, Any> payload)
			where TRequest : class
		{
			string? name = null;
			var content = new MemoryStream();
			while (await requests.MoveNext())
			{
				var document = payload(requests.Current).Unpack<Document>();
				if (string.IsNullOrEmpty(name)) name = document.Name;
				document.Content.WriteTo(content);
				if (Equals(state(requests.Current), endState)) break;
			}
			return (name ?? "document", content.ToArray());
		}

		public override async Task ValidateSignature(IAsyncStreamReader<ValidateSignatureRequest> requests, IServerStreamWriter<ValidateSignatureResponse> responses, ServerCallContext context)
		{
			Task Send(ValidateState state, IMessage payload) => responses.WriteAsync(new ValidateSignatureResponse { State = state, Payload = Any.Pack(payload) });

			if (!await requests.MoveNext() || requests.Current.State != ValidateSignatureRequest.Types.State.CallInitiated)
			{
				await Send(ValidateState.Error, Error(400, "The call must begin with CallInitiated."));
				return;
			}
			var parameters = requests.Current.Payload.Unpack<ValidationParameters>();
			var trusted = parameters.TrustedCertificates.Select(c => c.ToByteArray()).ToList();
			string name;
			byte[] content;
			Func<string, string, byte[]?> documentDigest = (n, a) => null;
			switch (parameters.InputType)
			{
				case InputType.Link:
					var item = parameters.Payload.Unpack<GraphDriveItem>();
					if (!File.Exists(ItemPath(item)))
					{
						await Send(ValidateState.Error, Error(404, "Drive item not found: " + item.ItemId));
						return;
					}
					(name, content) = (item.ItemId, File.ReadAllBytes(ItemPath(item)));
					await Send(ValidateState.GraphDriveItemDownloaded, item);
					// A detached signature signs the files beside it in the drive.
					documentDigest = (n, a) => File.Exists(ItemPath(new GraphDriveItem { DriveId = item.DriveId, ItemId = n }))
						? Xades.Digest(a, File.ReadAllBytes(ItemPath(new GraphDriveItem { DriveId = item.DriveId, ItemId = n })))
						: null;
					break;
				case InputType.Digest:
					var holder = parameters.Payload.Unpack<XAdESSignatureHolder>();
					(name, content) = (holder.Signature.Name, holder.Signature.Content.ToByteArray());
					documentDigest = (n, a) => holder.Documents.Where(d => d.Name == n && d.DigestAlgorithm == a).Select(d => d.DigestValue.ToByteArray()).FirstOrDefault();
					break;
				case InputType.Data:
					(name, content) = await ReadDocumentAsync(requests, ValidateSignatureRequest.Types.State.ContainerProvided, r => r.State, r => r.Payload);
					break;
				default:
					await Send(ValidateState.Error, Error(400, "Unsupported input type " + parameters.InputType));
					return;
			}

			XElement report;
			try
			{
				report = content.Length > 1 && content[0] == 'P' && content[1] == 'K'
					? ContainerReport(name, content, trusted)
					: Xades.Report(name, null, Signatures(XElement.Parse(Encoding.UTF8.GetString(content)), name), documentDigest, trusted);
			}
			catch (Exception e) when (e is InvalidDataException || e is System.Xml.XmlException)
			{
				await Send(ValidateState.Error, Error(400, "Not a signature or signed container: " + e.Message));
				return;
			}
			await Send(ValidateState.ReportProvided, new ValidationReport { SimpleReportXml = report.ToString() });
		}

		private static IEnumerable<(XElement, string)> Signatures(XElement root, string filename) =>
			(root.Name == Xades.Ds + "Signature" ? new[] { root } : root.Descendants(Xades.Ds + "Signature")).Select(s => (s, filename)).ToList();

		private static XElement ContainerReport(string name, byte[] content, ICollection<byte[]> trusted)
		{
			using (var zip = new ZipArchive(new MemoryStream(content), ZipArchiveMode.Read))
			{
				byte[] Read(ZipArchiveEntry entry)
				{
					using (var stream = entry.Open())
					using (var bytes = new MemoryStream())
					{
						stream.CopyTo(bytes);
						return bytes.ToArray();
					}
				}
				var mimeType = zip.GetEntry("mimetype") is { } m ? Encoding.ASCII.GetString(Read(m)) : "";
				var signatures = zip.Entries
					.Where(e => e.FullName.StartsWith("META-INF/") && e.Name.Contains("signatures") && e.Name.EndsWith(".xml"))
					.SelectMany(e => Signatures(XElement.Parse(Encoding.UTF8.GetString(Read(e))), e.FullName))
					.ToList();
				return Xades.Report(name, mimeType.EndsWith("asic-s+zip") ? "ASiC-S" : "ASiC-E", signatures,
					(n, a) => zip.GetEntry(n) is { } entry ? Xades.Digest(a, Read(entry)) : null, trusted);
			}
		}
	}
}
