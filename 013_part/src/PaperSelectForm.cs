using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Forms;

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
}
