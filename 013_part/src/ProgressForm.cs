/*
 * Builds a fixed choice dialog with one drop-down list. OK returns DialogResult.OK and also fires
 * on Enter; Cancel returns DialogResult.Cancel and also fires on Escape.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class ProgressForm : Form
{
    public int SelectedIndex;
    private int[] values;
    private IContainer components;
    private Label label1;
    private ComboBox comboBox1;
    private Button button1;
    private Button button2;

    public ProgressForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        label1 = new Label { Text = "Choose:", Location = new Point(12, 15), AutoSize = true };
        comboBox1 = new ComboBox { Location = new Point(80, 12), Size = new Size(192, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        button1 = new Button { Text = "OK", Location = new Point(116, 48), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        button2 = new Button { Text = "Cancel", Location = new Point(197, 48), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
        Controls.AddRange(new Control[] { label1, comboBox1, button1, button2 });
        AcceptButton = button1;
        CancelButton = button2;
        ClientSize = new Size(284, 83);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Choose";
    }
}
