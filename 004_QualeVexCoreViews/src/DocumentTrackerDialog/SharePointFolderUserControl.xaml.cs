/*
 * User control for choosing a SharePoint folder; application resources load before its XAML
 * initializes.
 */
using System.Windows.Controls;

namespace QualeVex.Core.Views.DocumentTrackerDialog
{
    internal partial class SharePointFolderUserControl
    {
        public SharePointFolderUserControl()
        {
            HostedApplication.EnsureApplicationResources();
            InitializeComponent();
        }
    }
}
