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

        /// <summary>
        /// A format the user picks goes through the wizard's ChangeCurrentFormat; the first
        /// selection, made by the binding when the page loads, changes nothing.
        /// </summary>
        private void Formats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
                ((ViewModel.FormatPage)DataContext).Results.ChangeCurrentFormat.Execute(this);
        }
    }
}
