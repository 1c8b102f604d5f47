using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class LoginForm : Form
{
    private IContainer components;
    private Label labelUser;
    private TextBox textBoxUser;
    private Label labelPassword;
    private TextBox textBoxPassword;
    private Label labelServer;
    private TextBox textBoxServer;
    private TextBox textBoxPort;
    private Label labelMode;
    private ComboBox comboBoxMode;
    private Label labelHosts;
    private ListBox listBoxHosts;
    private Button buttonLogin;
    private TextBox textBoxMessage;
    private Label labelMessage;
    private Label labelStatus;
    private string lastError;
    /// <summary>
    /// Starts at 0 for each new form.
    /// </summary>
    private int retryCount;
    private int port;
    /// <summary>
    /// Null until assigned, so a list must be set before hosts are added.
    /// </summary>
    public List<string> AllowedHosts;
    public string ServerAddress;

    public LoginForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        labelUser = new Label { Text = "User:", Location = new Point(12, 15), AutoSize = true };
        textBoxUser = new TextBox { Location = new Point(90, 12), Size = new Size(200, 20) };
        labelPassword = new Label { Text = "Password:", Location = new Point(12, 41), AutoSize = true };
        textBoxPassword = new TextBox { Location = new Point(90, 38), Size = new Size(200, 20), UseSystemPasswordChar = true };
        labelServer = new Label { Text = "Server:", Location = new Point(12, 67), AutoSize = true };
        textBoxServer = new TextBox { Location = new Point(90, 64), Size = new Size(140, 20) };
        textBoxPort = new TextBox { Location = new Point(236, 64), Size = new Size(54, 20) };
        labelMode = new Label { Text = "Mode:", Location = new Point(12, 93), AutoSize = true };
        comboBoxMode = new ComboBox { Location = new Point(90, 90), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        labelHosts = new Label { Text = "Hosts:", Location = new Point(12, 119), AutoSize = true };
        listBoxHosts = new ListBox { Location = new Point(90, 117), Size = new Size(200, 56) };
        labelMessage = new Label { Text = "Message:", Location = new Point(12, 183), AutoSize = true };
        textBoxMessage = new TextBox { Location = new Point(90, 180), Size = new Size(200, 40), Multiline = true, ReadOnly = true };
        labelStatus = new Label { Location = new Point(12, 232), Size = new Size(197, 20) };
        buttonLogin = new Button { Text = "Log in", Location = new Point(215, 230), Size = new Size(75, 23) };
        Controls.AddRange(new Control[] { labelUser, textBoxUser, labelPassword, textBoxPassword, labelServer, textBoxServer, textBoxPort, labelMode, comboBoxMode, labelHosts, listBoxHosts, labelMessage, textBoxMessage, labelStatus, buttonLogin });
        AcceptButton = buttonLogin;
        ClientSize = new Size(302, 265);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Log in";
    }
}
