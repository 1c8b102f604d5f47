using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class ChoiceForm : Form
{
    /// <summary>
    /// SelectedValue is 0 until set, the same as a chosen value of 0.
    /// </summary>
    public int SelectedValue;
    private int[] values;
    private IContainer components;
    private Label promptLabel;
    private ComboBox choiceComboBox;
    private Button okButton;
    private Button cancelButton;

    public ChoiceForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        promptLabel = new Label { Text = "Choose:", Location = new Point(12, 15), AutoSize = true };
        choiceComboBox = new ComboBox { Location = new Point(80, 12), Size = new Size(192, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        okButton = new Button { Text = "OK", Location = new Point(116, 48), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        cancelButton = new Button { Text = "Cancel", Location = new Point(197, 48), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
        Controls.AddRange(new Control[] { promptLabel, choiceComboBox, okButton, cancelButton });
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(284, 83);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Choose";
    }
}
