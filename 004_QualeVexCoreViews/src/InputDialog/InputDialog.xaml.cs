/*
 * Hosts the input dialog window. Its constructor prepares application resources, loads the markup
 * and binds the supplied view model as the data context.
 */
namespace QualeVex.Core.Views.InputDialog
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    internal partial class InputDialog : ICloseable
    {
        public InputDialog(InputDialogViewModel viewModel)
        {
            HostedApplication.EnsureApplicationResources();
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
