using System.Windows;
using System.Windows.Controls;

namespace OBDAVIAWizard.View
{
    public partial class FormatPage : UserControl
    {
        public FormatPage()
        {
            // Loads the controls declared in FormatPage.xaml; no other setup is done here.
            InitializeComponent();
        }
    }
}
