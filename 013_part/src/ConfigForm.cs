using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class ConfigForm : Form
{
    private System.ComponentModel.IContainer components;
    private TextBox textBoxServer;
    private Label labelServer;
    /// <summary>
    /// Port and timeout are typed as text, which a TextBox accepts in any characters, so they must
    /// be parsed before use as numbers.
    /// </summary>
    private TextBox textBoxPort;
    private Label labelPort;
    private TextBox textBoxUser;
    private Label labelUser;
    private Button buttonTest;
    private Label labelPassword;
    private TextBox textBoxPassword;
    private Label labelPath;
    private TextBox textBoxPath;
    private Label labelProxy;
    private TextBox textBoxProxy;
    private Button buttonBrowse;
    private Label labelHint;
    private Label labelTimeout;
    private TextBox textBoxTimeout;
    private CheckBox checkBoxAutoLogin;

    public ConfigForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        labelServer = new Label { Text = "Server:", Location = new Point(12, 15), AutoSize = true };
        textBoxServer = new TextBox { Location = new Point(100, 12), Size = new Size(200, 20) };
        labelPort = new Label { Text = "Port:", Location = new Point(12, 41), AutoSize = true };
        textBoxPort = new TextBox { Location = new Point(100, 38), Size = new Size(80, 20) };
        labelUser = new Label { Text = "User:", Location = new Point(12, 67), AutoSize = true };
        textBoxUser = new TextBox { Location = new Point(100, 64), Size = new Size(200, 20) };
        labelPassword = new Label { Text = "Password:", Location = new Point(12, 93), AutoSize = true };
        textBoxPassword = new TextBox { Location = new Point(100, 90), Size = new Size(200, 20), UseSystemPasswordChar = true };
        labelPath = new Label { Text = "Path:", Location = new Point(12, 119), AutoSize = true };
        textBoxPath = new TextBox { Location = new Point(100, 116), Size = new Size(200, 20) };
        buttonBrowse = new Button { Text = "Browse...", Location = new Point(306, 114), Size = new Size(75, 23) };
        labelProxy = new Label { Text = "Proxy:", Location = new Point(12, 145), AutoSize = true };
        textBoxProxy = new TextBox { Location = new Point(100, 142), Size = new Size(200, 20) };
        labelTimeout = new Label { Text = "Timeout:", Location = new Point(12, 171), AutoSize = true };
        textBoxTimeout = new TextBox { Location = new Point(100, 168), Size = new Size(80, 20) };
        checkBoxAutoLogin = new CheckBox { Text = "Log in automatically", Location = new Point(100, 194), AutoSize = true };
        labelHint = new Label { Location = new Point(12, 224), Size = new Size(288, 20) };
        buttonTest = new Button { Text = "Test", Location = new Point(306, 222), Size = new Size(75, 23) };
        Controls.AddRange(new Control[] { labelServer, textBoxServer, labelPort, textBoxPort, labelUser, textBoxUser, labelPassword, textBoxPassword, labelPath, textBoxPath, buttonBrowse, labelProxy, textBoxProxy, labelTimeout, textBoxTimeout, checkBoxAutoLogin, labelHint, buttonTest });
        ClientSize = new Size(393, 257);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Settings";
    }
}
