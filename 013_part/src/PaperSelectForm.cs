using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class PaperSelectForm : Form
{
    private IContainer components;
    private Label labelAccount;
    private TextBox textBoxAccount;
    private Label labelPassword;
    private TextBox textBoxPassword;
    private Label labelMachineCode;
    private TextBox textBoxMachineCode;
    private Label labelRemark;
    private TextBox textBoxRemark;
    private CheckBox checkBoxRemember;
    private Button buttonLogin2;
    private Button buttonLogout;
    private PaperInfo paperInfo;
    public string Title;
    public string Author;
    public string Source;
    /// <summary>
    /// This field shares its type's name, and C# still resolves Level in type position to the enum.
    /// </summary>
    public Level Level;
    /// <summary>
    /// Defaults to false until set.
    /// </summary>
    public bool IsValid;

    public PaperSelectForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        labelAccount = new Label { Text = "Account:", Location = new Point(12, 15), AutoSize = true };
        textBoxAccount = new TextBox { Location = new Point(100, 12), Size = new Size(200, 20) };
        labelPassword = new Label { Text = "Password:", Location = new Point(12, 41), AutoSize = true };
        textBoxPassword = new TextBox { Location = new Point(100, 38), Size = new Size(200, 20), UseSystemPasswordChar = true };
        labelMachineCode = new Label { Text = "Machine code:", Location = new Point(12, 67), AutoSize = true };
        textBoxMachineCode = new TextBox { Location = new Point(100, 64), Size = new Size(200, 20) };
        labelRemark = new Label { Text = "Remark:", Location = new Point(12, 93), AutoSize = true };
        textBoxRemark = new TextBox { Location = new Point(100, 90), Size = new Size(200, 20) };
        checkBoxRemember = new CheckBox { Text = "Remember me", Location = new Point(100, 116), AutoSize = true };
        buttonLogin2 = new Button { Text = "Log in", Location = new Point(144, 144), Size = new Size(75, 23) };
        buttonLogout = new Button { Text = "Log out", Location = new Point(225, 144), Size = new Size(75, 23) };
        Controls.AddRange(new Control[] { labelAccount, textBoxAccount, labelPassword, textBoxPassword, labelMachineCode, textBoxMachineCode, labelRemark, textBoxRemark, checkBoxRemember, buttonLogin2, buttonLogout });
        AcceptButton = buttonLogin2;
        ClientSize = new Size(312, 179);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Account";
    }
}
