using System.ComponentModel;
using System.Windows.Forms;

public class OptionsForm2 : Form
{
    /// <summary>
    /// loaded defaults to false, and Accepted is the public result field.
    /// </summary>
    private bool loaded;
    public bool Accepted;
    private IContainer components;
    private Label label1;
    private Label label2;
    private TextBox textBox1;
    private TextBox textBox2;
    private Label label3;
    private CheckBox checkBox1;
    private Button button1;
    private PictureBox pictureBox1;
    private Label label4;
}
