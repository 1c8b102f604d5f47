using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace QualeVex.Core.Views.ContainerDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IX509CertificateProvider
    {
        /// <summary>
        /// The list is read-only, so consumers cannot add or remove certificates through it.
        /// </summary>
        IReadOnlyList<X509Certificate2> Certificates { get; }
        X509Certificate2 DefaultCertificate { get; }
    }
}
