/*
 * Runs the list connection dialog as a standalone program, taking the output workbook path and an
 * optional site URL, user name and list title from the command line. Without arguments it only
 * shows a usage message.
 */
using Microsoft.SharePoint.Client;
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace SPListDb
{
  [ComVisible(false)]
  class Program
  {
    [STAThread]
    static void Main(string[] args)
    {
      // Only the output path is required; later arguments that are missing become empty strings in
      // the dialog.
      if (args.Length < 1)
      {
        string exeName = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
        // CodeBase is a URI, so the name is cut after the last slash or backslash; a CodeBase
        // ending in "/tools/app.exe" gives "app.exe".
        exeName = exeName.Substring(exeName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        MessageBox.Show("Usage: " + exeName + " output_xlsx [site_url[ user_name [list_title]]]"
          , exeName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return;
      }
      
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      // Connecting shows the site's lists as in ListDataSaver, and errors are shown in a message box;
      // confirming and log lines have no effect in the standalone run.
      Application.Run(new SPConnectDlg(args[0], DataSourceFormat.Xlsx
        , 1 < args.Length ? args[1] : ""
        , 2 < args.Length ? args[2] : ""
        , 3 < args.Length ? args[3] : ""
        , (dlg, url, user, pwd) =>
        {
          dlg.ShowListsPreview(Utils.GetSPCredentials(user, pwd, (level, line) => { }));
        }
        , (path, url, user, list) =>
        {
        }
        , (e) =>
        {
          Utils.ReportError(e, "SPListDb");
        }
        , (level, line) =>
        {
        }
      ));
    }
  }
}
