/*
 * Code-behind for the certificate picker; its constructor calls
 * HostedApplication.EnsureApplicationResources before InitializeComponent loads the markup.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using Autofac.Features.Indexed;

namespace QualeVex.Core.Views.ContainerDialog
{
    internal partial class CertificateUserControl : UserControl
    {
        public CertificateUserControl() : base()
        {
            HostedApplication.EnsureApplicationResources();
            this.InitializeComponent();
        }
    }
}
