using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// The signing certificates of the current user: valid certificates in the personal store whose
    /// key usage includes digital signature.
    /// </summary>
    internal class X509CertificateProvider : IX509CertificateProvider
    {
        private X509CertificateProvider(IReadOnlyList<X509Certificate2> certificates, X509Certificate2 defaultCertificate)
        {
            Certificates = certificates;
            DefaultCertificate = defaultCertificate;
        }

        public IReadOnlyList<X509Certificate2> Certificates { get; }

        public X509Certificate2 DefaultCertificate { get; }

        /// <summary>
        /// The certificate with the given thumbprint is the default, else the first one; null when
        /// there is none.
        /// </summary>
        public static X509CertificateProvider Create(string defaultThumbprint)
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                var certificates = store.Certificates
                    .Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, true)
                    .OfType<X509Certificate2>()
                    .ToList();
                return Create(certificates, defaultThumbprint);
            }
        }

        internal static X509CertificateProvider Create(IReadOnlyList<X509Certificate2> certificates, string defaultThumbprint)
        {
            var defaultCertificate = certificates.FirstOrDefault(c =>
                                         string.Equals(c.Thumbprint, defaultThumbprint, StringComparison.OrdinalIgnoreCase))
                                     ?? certificates.FirstOrDefault();
            return new X509CertificateProvider(certificates, defaultCertificate);
        }
    }
}
