using System.Windows;
using System.Windows.Controls;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for PropSheet.xaml
    /// </summary>
    public partial class PropSheet : UserControl
    {
        /// <summary>
        /// Content is declared entirely in the markup.
        /// </summary>
        public PropSheet()
        {
            InitializeComponent();
        }
    }
}
