using System.Windows.Forms;

/// <summary>
/// The main window that AppState keeps; no file declares a control of it.
/// </summary>
public class MainForm : Form
{
    public MainForm()
    {
        Text = "Main";
    }
}
