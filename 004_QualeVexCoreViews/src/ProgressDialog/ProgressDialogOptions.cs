namespace QualeVex.Core.Views.ProgressDialog
{
    public class ProgressDialogOptions
    {
        public string WindowTitle { get; set; }

        /// <summary>
        /// The first line of the dialog, shown until the work reports another.
        /// </summary>
        public string Headline { get; set; }

        /// <summary>
        /// Shows a running bar instead of a completed fraction.
        /// </summary>
        public bool MarqueeProgress { get; set; }
    }
}
