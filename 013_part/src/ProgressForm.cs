using System.ComponentModel;
using System.Windows.Forms;

public class ProgressForm : Form
{
    /// <summary>
    /// SelectedIndex is public and defaults to 0, and values is null until assigned.
    /// </summary>
    public int SelectedIndex;
    private int[] values;
    private IContainer components;
    private Label label1;
    private ComboBox comboBox1;
    private Button button1;
    private Button button2;
}
