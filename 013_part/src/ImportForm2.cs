using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public class ImportForm2 : Form
{
    /// <summary>
    /// changedFlags is null until an array of the needed length is assigned.
    /// </summary>
    private bool[] changedFlags;
    public bool Imported;
    /// <summary>
    /// Static, so every ImportForm2 instance shares one dictionary of combo entries.
    /// </summary>
    private static Dictionary<string, List<ImportForm2.ComboEntry>> comboEntries;
    private IContainer components;
    private TextBox textBox1;
    private StyledLabel styledLabel1;
    private NoteTextBox noteTextBox1;
    private StyledLabel styledLabel2;
    private StyledLabel styledLabel3;
    private TextBox textBox2;
    private StyledLabel styledLabel4;
    private ComboBox comboBox1;
    private ComboBox comboBox2;
    private Button button1;
    private PictureBox pictureBox1;
    private Label label1;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private NoteTextBox noteTextBox2;
    private StyledLabel styledLabel5;
    private Label label2;
    private StyledLabel styledLabel6;
    private NoteTextBox noteTextBox3;
    private NoteTextBox noteTextBox4;
    private PictureBox pictureBox2;
    private TextBox textBox3;
    private StyledLabel styledLabel7;
    private StyledLabel styledLabel8;
    private ComboBox comboBox3;
    private ComboBox comboBox4;
    private TextBox textBox4;
    private StyledLabel styledLabel9;
    private StyledLabel styledLabel10;

    /// <summary>
    /// ComboEntry pairs an int Value with its display Text.
    /// </summary>
    private class ComboEntry
    {
        public int Value;
        public string Text;
    }
}
