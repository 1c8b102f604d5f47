using System.Windows;
using System.Windows.Controls;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for OthersPage.xaml
    /// </summary>
    public partial class OthersPage : UserControl
    {
        /// <summary>
        /// Content is declared entirely in the markup.
        /// </summary>
        public OthersPage()
        {
            InitializeComponent();
        }
    }
}
