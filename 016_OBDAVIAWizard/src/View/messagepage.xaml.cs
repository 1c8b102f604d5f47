using System.Windows;
using System.Windows.Controls;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for MessagePage.xaml
    /// </summary>
    public partial class MessagePage : UserControl
    {
        /// <summary>
        /// Content is declared entirely in the markup.
        /// </summary>
        public MessagePage()
        {
            InitializeComponent();
        }
    }
}
