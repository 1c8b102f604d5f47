using System.ComponentModel;
using System.Windows.Forms;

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
}
