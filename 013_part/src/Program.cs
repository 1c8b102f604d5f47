using System;
using System.Windows.Forms;

internal static class Program
{
    /// <summary>
    /// Opens the launcher, the program's first window.
    /// </summary>
    [STAThread]
    internal static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new LauncherForm());
    }
}
