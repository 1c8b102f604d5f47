using System.ComponentModel;
using System.Windows.Forms;

public class CountdownForm : Form
{
    private IContainer components;
    private Panel contentPanel;
    private Label titleLabel;
    private Label messageLabel;
    private TextBox detailTextBox;
    private Button okButton;
    private bool closing;
    private bool autoClose;
    /// <summary>
    /// This is a Windows Forms Timer, so Tick runs on the UI thread and may update controls
    /// directly.
    /// </summary>
    private Timer timer;
    private int secondsLeft;
    private TextAlignMode alignMode;
}
