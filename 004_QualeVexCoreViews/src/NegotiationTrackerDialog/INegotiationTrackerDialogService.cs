namespace QualeVex.Core.Views.NegotiationTrackerDialog
{
    public interface INegotiationTrackerDialogService
    {
        /// <summary>
        /// Null when the user cancels.
        /// </summary>
        INegotiationTrackerDialogResult? ShowNegotiationTrackerDialog();
    }
}
