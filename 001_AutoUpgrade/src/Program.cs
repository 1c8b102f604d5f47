/*
 * Starts the updater only when there are at least two arguments, the version and then the download
 * URL; with fewer it returns before any window exists.
 */
using System;
using System.Windows.Forms;

namespace AutoUpgrade
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length <= 1)
                return;

            string versionInfo = string.Empty;
            string urlInfo = string.Empty;
            if (args.Length > 1)
            {
                versionInfo = args[0];
                urlInfo = args[1];
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormUpdate(versionInfo, urlInfo));
        }
    }
}
