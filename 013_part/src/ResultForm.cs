using System.ComponentModel;
using System.Windows.Forms;

public partial class ResultForm : Form
{
    private IContainer components;
    private Label labelTitle;
    private Label labelScore;
    private Label labelTime;
    private Label labelCorrect;
    private Label labelMessage;
    private Button buttonOk;

    public ResultForm()
        : base()
    {
        // Every label and the button are null until this call creates them.
        InitializeComponent();
    }
}
