/*
 * Reads certificates from the current user's trusted root store or from a chain built for one
 * certificate, and converts certificates into protobuf ByteStrings of their DER encoding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;

namespace QualeVex.Dss.Services
{
	public static class CertificateHelper
	{
		public static IReadOnlyCollection<X509Certificate2> GetTrustedRootCertificateAuthorities()
		{
			using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadOnly);
				return store.Certificates
					.OfType<X509Certificate2>()
					.Where(cert => cert.Subject != "CN=localhost")
					.ToList();
			}
		}

		public static IReadOnlyList<X509Certificate2> GetCertificateChain(X509Certificate2 certificate)
		{
			var chain = new X509Chain();
			chain.Build(certificate);
			// Chain elements are ordered from the given certificate towards its root.
			return chain.ChainElements
				.OfType<X509ChainElement>()
				.Select(e => e.Certificate)
				.ToList();
		}

		public static IEnumerable<ByteString> ToByteStrings(this IEnumerable<X509Certificate> certificates)
		{
			// Evaluated lazily, so each certificate is exported only when the result is
			// enumerated.
			return certificates
				.Select(certificate => certificate.Export(X509ContentType.Cert))
				.Select(ByteString.CopyFrom);
		}
	}
}
