/*
 * Builds a small fixed dialog holding an image box, a caption label, Name and Code text boxes, a
 * Remember check box and a status label. Its OK button closes the dialog with DialogResult.OK and
 * is the accept button, so Enter does the same.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class OptionsForm : Form
{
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

    public OptionsForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        pictureBox1 = new PictureBox { Location = new Point(12, 12), Size = new Size(64, 64), BorderStyle = BorderStyle.FixedSingle };
        label4 = new Label { Location = new Point(90, 12), Size = new Size(182, 20) };
        label1 = new Label { Text = "Name:", Location = new Point(90, 41), AutoSize = true };
        textBox1 = new TextBox { Location = new Point(160, 38), Size = new Size(112, 20) };
        label2 = new Label { Text = "Code:", Location = new Point(90, 67), AutoSize = true };
        textBox2 = new TextBox { Location = new Point(160, 64), Size = new Size(112, 20) };
        checkBox1 = new CheckBox { Text = "Remember", Location = new Point(90, 92), AutoSize = true };
        label3 = new Label { Location = new Point(12, 122), Size = new Size(179, 20) };
        button1 = new Button { Text = "OK", Location = new Point(197, 120), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        Controls.AddRange(new Control[] { pictureBox1, label4, label1, textBox1, label2, textBox2, checkBox1, label3, button1 });
        AcceptButton = button1;
        ClientSize = new Size(284, 155);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Options";
    }
}
