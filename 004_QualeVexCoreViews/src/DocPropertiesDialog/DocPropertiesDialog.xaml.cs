/*
 * WPF window for editing document properties; it loads the shared application resources before its
 * XAML is built and exposes its DataContext as the view model.
 */
using System.Windows;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    internal partial class DocPropertiesDialog : ICloseable
    {
        public DocPropertiesDialog()
        {
            HostedApplication.EnsureApplicationResources();
            InitializeComponent();
        }

        public DocPropertiesDialogViewModel ViewModel => DataContext as DocPropertiesDialogViewModel;

        void ICloseable.Close()
        {
            Close();
        }
    }
}
