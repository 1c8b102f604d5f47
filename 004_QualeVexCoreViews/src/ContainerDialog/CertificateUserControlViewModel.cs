/*
 * Holds the certificates offered by the picker and the one currently chosen. The parameterless
 * constructor reads the current user's personal store itself, while the other constructor takes
 * both the list and the default from an IX509CertificateProvider. SelectedCertificate raises a
 * change notification only when the value really changes, so the view can bind to it two-way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using Autofac.Features.Indexed;
using GalaSoft.MvvmLight;

namespace QualeVex.Core.Views.ContainerDialog
{
    internal class CertificateUserControlViewModel : ViewModelBase
    {
        X509Certificate2 _selectedCertificate;

        public CertificateUserControlViewModel()
            : base()
        {
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                // Only certificates whose key usage includes digital signature are kept, and the
                // final true asks Find for valid certificates only; an empty result leaves
                // Certificates empty and SelectedCertificate null.
                var collection = store.Certificates.Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, true).OfType<X509Certificate2>().ToList();
                this.Certificates = new ObservableCollection<X509Certificate2>(collection);
                this.SelectedCertificate = collection.FirstOrDefault();
            }
        }

        public CertificateUserControlViewModel(
            IX509CertificateProvider x509CertificateProvider)
            : base()
        {
            if (x509CertificateProvider == null)
            {
                throw new ArgumentNullException(nameof(x509CertificateProvider));
            }

            this.Certificates = new ObservableCollection<X509Certificate2>(x509CertificateProvider.Certificates);
            // The default is taken as given and is not checked against the Certificates list.
            this.SelectedCertificate = x509CertificateProvider.DefaultCertificate;
        }

        public ObservableCollection<X509Certificate2> Certificates { get; }

        public X509Certificate2 SelectedCertificate
        {
            get => this._selectedCertificate;
            set
            {
                // Static Equals lets X509Certificate's own comparison by issuer and serial number
                // decide, so another instance of the same certificate raises no notification.
                if (Equals(this._selectedCertificate, value))
                {
                    return;
                }

                this._selectedCertificate = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
