using System;

namespace QualeVex.Core.Views.ProgressDialog
{
    /// <summary>
    /// One progress report: the bar's position and up to three lines. A null line is left as it was.
    /// </summary>
    public class ProgressMessage
    {
        public int Completed { get; set; }

        public int Total { get; set; }

        public ProgressMessageLine Headline { get; set; }

        public ProgressMessageLine FirstLine { get; set; }

        public ProgressMessageLine SecondLine { get; set; }
    }

    public class ProgressMessageLine
    {
        public ProgressMessageLine(string text, bool compactPath = false)
        {
            Text = text;
            CompactPath = compactPath;
        }

        public string Text { get; }

        /// <summary>
        /// Shortens a path that does not fit with an ellipsis in its middle.
        /// </summary>
        public bool CompactPath { get; }
    }

    public static class ProgressExtensions
    {
        /// <summary>
        /// Reports the two lines below the headline and the bar's position; a total of zero leaves the
        /// bar as it is.
        /// </summary>
        public static void Report(this IProgress<ProgressMessage> progress, string firstLine, string secondLine,
            int completed, int total)
        {
            if (progress == null)
                throw new ArgumentNullException(nameof(progress));
            progress.Report(new ProgressMessage
            {
                Completed = completed,
                Total = total,
                FirstLine = firstLine != null ? new ProgressMessageLine(firstLine) : null,
                SecondLine = secondLine != null ? new ProgressMessageLine(secondLine) : null,
            });
        }
    }
}
