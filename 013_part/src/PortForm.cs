/*
 * Builds a fixed dialog with a port-name text box and seven numbered radio buttons in a Position
 * group box, 1 to 4 on the left and 5 to 7 on the right. Because all seven share one container,
 * WinForms keeps them exclusive, so checking one unchecks the others. The OK button returns
 * DialogResult.OK and is the accept button.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


public class PortForm : Form
{
    private IContainer components;
    private RadioButton[] POSITIONS;
    private Label label1;
    private Button okButton;
    private TextBox textBox1;
    public ExamStatus Status;
    public string PortName;
    private GroupBox groupBox1;
    private RadioButton radioButton1;
    private RadioButton radioButton2;
    private RadioButton radioButton3;
    private RadioButton radioButton4;
    private RadioButton radioButton5;
    private RadioButton radioButton6;
    private RadioButton radioButton7;

    public PortForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        label1 = new Label { Text = "Port:", Location = new Point(12, 15), AutoSize = true };
        textBox1 = new TextBox { Location = new Point(60, 12), Size = new Size(120, 20) };
        radioButton1 = new RadioButton { Text = "1", Location = new Point(12, 20), AutoSize = true };
        radioButton2 = new RadioButton { Text = "2", Location = new Point(12, 44), AutoSize = true };
        radioButton3 = new RadioButton { Text = "3", Location = new Point(12, 68), AutoSize = true };
        radioButton4 = new RadioButton { Text = "4", Location = new Point(12, 92), AutoSize = true };
        radioButton5 = new RadioButton { Text = "5", Location = new Point(130, 20), AutoSize = true };
        radioButton6 = new RadioButton { Text = "6", Location = new Point(130, 44), AutoSize = true };
        radioButton7 = new RadioButton { Text = "7", Location = new Point(130, 68), AutoSize = true };
        groupBox1 = new GroupBox { Text = "Position", Location = new Point(12, 44), Size = new Size(260, 122) };
        groupBox1.Controls.AddRange(new Control[] { radioButton1, radioButton2, radioButton3, radioButton4, radioButton5, radioButton6, radioButton7 });
        okButton = new Button { Text = "OK", Location = new Point(197, 176), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        Controls.AddRange(new Control[] { label1, textBox1, groupBox1, okButton });
        AcceptButton = okButton;
        ClientSize = new Size(284, 211);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Port";
    }
}
