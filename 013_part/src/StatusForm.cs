using System.ComponentModel;
using System.Windows.Forms;

internal partial class StatusForm : Form
{
    private IContainer components;
    private TableLayoutPanel tableLayoutPanel;
    private PictureBox logoPictureBox;
    private Label labelProductName;
    private Label labelVersion;
    private Label labelCopyright;
    private Label labelCompanyName;
    private TextBox textBoxDescription;
    private Button okButton;

    public StatusForm() :
        base()
    {
        // InitializeComponent must run before any control field is read, since those fields stay
        // null until it creates them.
        InitializeComponent();
    }
}
