using System.ComponentModel;
using System.Windows.Forms;

public partial class ResultForm2 : Form
{
    private IContainer components;
    private Label labelTitle;
    private Label labelScore;
    private Label labelTime;
    private Label labelCorrect;
    private Label labelMessage;
    private Button buttonOk;

    public ResultForm2()
        : base()
    {
        // Every label and the button are null until this call creates them.
        InitializeComponent();
    }
}
