namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// Settings for the dialog that shows the validation reports of signed documents.
    /// </summary>
    public class SimpleReportDialogSettings
    {
        public string Title { get; set; } = "Signature Validation Report";
    }
}
