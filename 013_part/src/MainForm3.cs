using System.ComponentModel;
using System.Windows.Forms;


/// <summary>
/// Status and PortName are public; the other fields are private to the form.
/// </summary>
public class MainForm3 : Form
{
    private IContainer components;
    /// <summary>
    /// POSITIONS is null until an array is assigned to it.
    /// </summary>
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

} // MainForm3
