namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// Interaction logic for SimpleReportDialog.xaml
    /// </summary>
    internal partial class SimpleReportDialog : ICloseable
    {
        public SimpleReportDialog()
        {
            HostedApplication.EnsureApplicationResources();
            InitializeComponent();
        }

        void ICloseable.Close()
        {
            Close();
        }
    }
}
