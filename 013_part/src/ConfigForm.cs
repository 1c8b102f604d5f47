using System.ComponentModel;
using System.Windows.Forms;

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
}
