/*
 * Code-behind for the negotiation tracker dialog. Resources are prepared before the markup loads,
 * and the caller supplies the data context afterwards.
 */
namespace QualeVex.Core.Views.NegotiationTrackerDialog
{
    /// <summary>
    /// Interaction logic for NegotiationTrackerDialog.xaml
    /// </summary>
    internal partial class NegotiationTrackerDialog : ICloseable
    {
        public NegotiationTrackerDialog()
        {
            HostedApplication.EnsureApplicationResources();
            InitializeComponent();
        }
    }
}
