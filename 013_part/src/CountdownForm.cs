using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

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

    public CountdownForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        components = new Container();
        timer = new Timer(components) { Interval = 1000 };
        titleLabel = new Label { Location = new Point(12, 12), AutoSize = true };
        messageLabel = new Label { Location = new Point(12, 36), Size = new Size(336, 40) };
        detailTextBox = new TextBox { Location = new Point(12, 80), Size = new Size(336, 80), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        contentPanel = new Panel { Dock = DockStyle.Fill };
        contentPanel.Controls.AddRange(new Control[] { titleLabel, messageLabel, detailTextBox });
        okButton = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
        Controls.Add(contentPanel);
        Controls.Add(okButton);
        AcceptButton = okButton;
        ClientSize = new Size(360, 200);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Message";
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
