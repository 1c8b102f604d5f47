// Part of the DSS server stand-in (see Program.cs): builds and checks plain XAdES (XML-DSig) signatures whose
// signature value the client computes, and writes the simple report of a validation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace DssServer
{
	internal static class Xades
	{
		public static readonly XNamespace Ds = "http://www.w3.org/2000/09/xmldsig#";
		public static readonly XNamespace Xa = "http://uri.etsi.org/01903/v1.3.2#";
		public const string Sha256 = "http://www.w3.org/2001/04/xmlenc#sha256";
		private const string SignedPropertiesType = "http://uri.etsi.org/01903#SignedProperties";

		// The signature method follows the signing certificate's own signature algorithm, as the client picks it.
		private static readonly (string Oid, string Uri, HashAlgorithmName Hash, RSASignaturePadding Padding)[] Methods =
		{
			("1.2.840.113549.1.1.11", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1),
			("1.2.840.113549.1.1.5", "http://www.w3.org/2000/09/xmldsig#rsa-sha1", HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1),
			("1.2.840.113549.1.1.12", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384", HashAlgorithmName.SHA384, RSASignaturePadding.Pkcs1),
			("1.2.840.113549.1.1.13", "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512", HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1),
			("1.2.840.113549.1.1.10", "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1", HashAlgorithmName.SHA512, RSASignaturePadding.Pss),
		};

		private static readonly Dictionary<string, string> Digests = new Dictionary<string, string>
		{
			["http://www.w3.org/2000/09/xmldsig#sha1"] = "SHA1",
			[Sha256] = "SHA256",
			["http://www.w3.org/2001/04/xmldsig-more#sha384"] = "SHA384",
			["http://www.w3.org/2001/04/xmlenc#sha512"] = "SHA512",
		};

		public static byte[] Digest(string algorithmUri, byte[] data)
		{
			if (!Digests.TryGetValue(algorithmUri, out var name)) throw new NotSupportedException("Digest algorithm " + algorithmUri);
			using (var hash = HashAlgorithm.Create(name)!) return hash.ComputeHash(data);
		}

		/// <summary>Exclusive XML canonicalization of one element, taken on its own.</summary>
		public static byte[] Canonicalize(XElement element)
		{
			var document = new XmlDocument { PreserveWhitespace = true };
			document.LoadXml(element.ToString(SaveOptions.DisableFormatting));
			var transform = new XmlDsigExcC14NTransform();
			transform.LoadInput(document);
			return ((MemoryStream)transform.GetOutput(typeof(Stream))).ToArray();
		}

		/// <summary>
		/// A signature over the given references (document name, digest algorithm, digest) and its signed
		/// properties, still without its value; the canonical SignedInfo is the data the client signs.
		/// </summary>
		public static XElement Create(IEnumerable<(string Name, string Algorithm, byte[] Digest)> references, IList<X509Certificate2> chain)
		{
			var id = "id-" + Guid.NewGuid().ToString("N");
			var properties = new XElement(Xa + "SignedProperties", new XAttribute(XNamespace.Xmlns + "xades", Xa), new XAttribute("Id", "xades-" + id),
				new XElement(Xa + "SignedSignatureProperties",
					new XElement(Xa + "SigningTime", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"))));
			var method = Methods.FirstOrDefault(m => m.Oid == chain[0].SignatureAlgorithm.Value);
			var signedInfo = new XElement(Ds + "SignedInfo", new XAttribute(XNamespace.Xmlns + "ds", Ds),
				new XElement(Ds + "CanonicalizationMethod", new XAttribute("Algorithm", "http://www.w3.org/2001/10/xml-exc-c14n#")),
				new XElement(Ds + "SignatureMethod", new XAttribute("Algorithm", (method.Uri ?? Methods[0].Uri))),
				references.Select(r => Reference(r.Name, null, r.Algorithm, r.Digest)),
				Reference("#xades-" + id, SignedPropertiesType, Sha256, Digest(Sha256, Canonicalize(properties))));
			return new XElement(Ds + "Signature", new XAttribute(XNamespace.Xmlns + "ds", Ds), new XAttribute("Id", id),
				signedInfo,
				new XElement(Ds + "KeyInfo", new XElement(Ds + "X509Data",
					chain.Select(c => new XElement(Ds + "X509Certificate", Convert.ToBase64String(c.RawData))))),
				new XElement(Ds + "Object", new XElement(Xa + "QualifyingProperties", new XAttribute(XNamespace.Xmlns + "xades", Xa), new XAttribute("Target", "#" + id), properties)));
		}

		private static XElement Reference(string uri, string? type, string algorithm, byte[] digest) =>
			new XElement(Ds + "Reference", new XAttribute("URI", uri), type == null ? null : new XAttribute("Type", type),
				new XElement(Ds + "DigestMethod", new XAttribute("Algorithm", algorithm)),
				new XElement(Ds + "DigestValue", Convert.ToBase64String(digest)));

		/// <summary>Checks the client's signature value over the SignedInfo and puts it in place.</summary>
		public static bool SetValue(XElement signature, byte[] value)
		{
			var valid = VerifyValue(signature, value);
			signature.Element(Ds + "SignedInfo")!.AddAfterSelf(new XElement(Ds + "SignatureValue", Convert.ToBase64String(value)));
			return valid;
		}

		private static bool VerifyValue(XElement signature, byte[] value)
		{
			var uri = (string)signature.Element(Ds + "SignedInfo")!.Element(Ds + "SignatureMethod")!.Attribute("Algorithm")!;
			var method = Methods.FirstOrDefault(m => m.Uri == uri);
			if (method.Uri == null) return false;
			using (var key = Chain(signature)[0].GetRSAPublicKey())
				return key.VerifyData(Canonicalize(signature.Element(Ds + "SignedInfo")!), value, method.Hash, method.Padding);
		}

		private static List<X509Certificate2> Chain(XElement signature) =>
			signature.Descendants(Ds + "X509Certificate").Select(e => new X509Certificate2(Convert.FromBase64String(e.Value))).ToList();

		/// <summary>
		/// The simple report of one validated file. <paramref name="documentDigest"/> gives the digest of a signed
		/// document by name and digest algorithm, or null where the document is not at hand.
		/// </summary>
		public static XElement Report(string documentName, string? containerType, IEnumerable<(XElement Signature, string Filename)> signatures,
			Func<string, string, byte[]?> documentDigest, ICollection<byte[]> trustedCertificates)
		{
			return new XElement("SimpleReport",
				new XElement("DocumentName", documentName),
				containerType == null ? null : new XElement("ContainerType", containerType),
				signatures.Select(s => SignatureReport(s.Signature, s.Filename, documentDigest, trustedCertificates)));
		}

		private static XElement SignatureReport(XElement signature, string filename, Func<string, string, byte[]?> documentDigest, ICollection<byte[]> trusted)
		{
			var chain = Chain(signature);
			var references = signature.Element(Ds + "SignedInfo")!.Elements(Ds + "Reference").ToList();
			string indication = "TOTAL_PASSED", subIndication = null!;
			var scopes = new List<XElement>();
			foreach (var reference in references)
			{
				var uri = (string)reference.Attribute("URI")!;
				var algorithm = (string)reference.Element(Ds + "DigestMethod")!.Attribute("Algorithm")!;
				var expected = Convert.FromBase64String(reference.Element(Ds + "DigestValue")!.Value);
				byte[]? actual;
				if (uri.StartsWith("#"))
				{
					var target = signature.Descendants().FirstOrDefault(e => (string)e.Attribute("Id") == uri.Substring(1));
					actual = target == null ? null : Digest(algorithm, Canonicalize(target));
				}
				else
				{
					actual = documentDigest(uri, algorithm);
					scopes.Add(new XElement("SignatureScope", new XAttribute("name", uri), new XAttribute("scope", "FULL"), "Full document"));
				}
				if (actual == null) { indication = "INDETERMINATE"; subIndication = "SIGNED_DATA_NOT_FOUND"; }
				else if (!actual.SequenceEqual(expected)) { indication = "TOTAL_FAILED"; subIndication = "HASH_FAILURE"; break; }
			}
			var value = signature.Element(Ds + "SignatureValue");
			if (indication != "TOTAL_FAILED" && (value == null || chain.Count == 0 || !VerifyValue(signature, Convert.FromBase64String(value.Value))))
			{
				indication = "TOTAL_FAILED"; subIndication = "SIG_CRYPTO_FAILURE";
			}
			else if (indication == "TOTAL_PASSED" && !trusted.Any(t => t.SequenceEqual(chain[chain.Count - 1].RawData)))
			{
				indication = "INDETERMINATE"; subIndication = "NO_CERTIFICATE_CHAIN_FOUND";
			}
			return new XElement("Signature", new XAttribute("Id", (string)signature.Attribute("Id") ?? ""), new XAttribute("SignatureFormat", "XAdES-BASELINE-B"),
				new XElement("Filename", filename),
				new XElement("Indication", indication),
				subIndication == null ? null : new XElement("SubIndication", subIndication),
				new XElement("SigningTime", signature.Descendants(Xa + "SigningTime").Select(e => e.Value).FirstOrDefault()),
				new XElement("SignedBy", chain.Count == 0 ? "" : chain[0].GetNameInfo(X509NameType.SimpleName, false)),
				scopes);
		}
	}
}
