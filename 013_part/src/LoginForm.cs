using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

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
}
