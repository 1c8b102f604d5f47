/*
 * Builds a fixed-size two-tab import dialog in code, with InitializeComponent called from the
 * constructor. The Profile tab has title, note and author boxes, a pair of drop-down lists for the
 * bank, a picture box and a status label. The Paper tab repeats that layout, adding a second note
 * box, a class list pair and a source box. Each tab places its own picture box at the same spot.
 * The OK button returns DialogResult.OK and is the accept button, so pressing Enter also closes
 * the dialog with OK.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class ImportForm2 : Form
{
    private bool[] changedFlags;
    public bool Imported;
    /// <summary>
    /// Because it is static, a single map of combo entries is shared by every ImportForm2 instance.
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
    /// Pairs an integer value with the display text for one combo list item.
    /// </summary>
    private class ComboEntry
    {
        public int Value;
        public string Text;
    }

    public ImportForm2()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        styledLabel1 = new StyledLabel { Text = "Title:", Location = new Point(12, 15), AutoSize = true };
        textBox1 = new TextBox { Location = new Point(100, 12), Size = new Size(240, 20) };
        styledLabel2 = new StyledLabel { Text = "Note:", Location = new Point(12, 41), AutoSize = true };
        noteTextBox1 = new NoteTextBox { Location = new Point(100, 38), Size = new Size(240, 20) };
        styledLabel3 = new StyledLabel { Text = "Author:", Location = new Point(12, 67), AutoSize = true };
        textBox2 = new TextBox { Location = new Point(100, 64), Size = new Size(240, 20) };
        styledLabel4 = new StyledLabel { Text = "Bank:", Location = new Point(12, 93), AutoSize = true };
        comboBox1 = new ComboBox { Location = new Point(100, 90), Size = new Size(117, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        comboBox2 = new ComboBox { Location = new Point(223, 90), Size = new Size(117, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        pictureBox1 = new PictureBox { Location = new Point(350, 12), Size = new Size(96, 96), BorderStyle = BorderStyle.FixedSingle };
        label1 = new Label { Location = new Point(12, 120), Size = new Size(434, 20) };
        tabPage1 = new TabPage { Text = "Profile" };
        tabPage1.Controls.AddRange(new Control[] { styledLabel1, textBox1, styledLabel2, noteTextBox1, styledLabel3, textBox2, styledLabel4, comboBox1, comboBox2, pictureBox1, label1 });
        styledLabel5 = new StyledLabel { Text = "Title:", Location = new Point(12, 15), AutoSize = true };
        noteTextBox2 = new NoteTextBox { Location = new Point(100, 12), Size = new Size(240, 20) };
        styledLabel6 = new StyledLabel { Text = "Note:", Location = new Point(12, 41), AutoSize = true };
        noteTextBox3 = new NoteTextBox { Location = new Point(100, 38), Size = new Size(117, 20) };
        noteTextBox4 = new NoteTextBox { Location = new Point(223, 38), Size = new Size(117, 20) };
        styledLabel7 = new StyledLabel { Text = "Author:", Location = new Point(12, 67), AutoSize = true };
        textBox3 = new TextBox { Location = new Point(100, 64), Size = new Size(240, 20) };
        styledLabel8 = new StyledLabel { Text = "Class:", Location = new Point(12, 93), AutoSize = true };
        comboBox3 = new ComboBox { Location = new Point(100, 90), Size = new Size(117, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        comboBox4 = new ComboBox { Location = new Point(223, 90), Size = new Size(117, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        styledLabel9 = new StyledLabel { Text = "Source:", Location = new Point(12, 119), AutoSize = true };
        textBox4 = new TextBox { Location = new Point(100, 116), Size = new Size(240, 20) };
        styledLabel10 = new StyledLabel { Location = new Point(12, 145), AutoSize = true };
        pictureBox2 = new PictureBox { Location = new Point(350, 12), Size = new Size(96, 96), BorderStyle = BorderStyle.FixedSingle };
        label2 = new Label { Location = new Point(12, 170), Size = new Size(434, 20) };
        tabPage2 = new TabPage { Text = "Paper" };
        tabPage2.Controls.AddRange(new Control[] { styledLabel5, noteTextBox2, styledLabel6, noteTextBox3, noteTextBox4, styledLabel7, textBox3, styledLabel8, comboBox3, comboBox4, styledLabel9, textBox4, styledLabel10, pictureBox2, label2 });
        tabControl1 = new TabControl { Location = new Point(12, 12), Size = new Size(468, 230) };
        tabControl1.TabPages.Add(tabPage1);
        tabControl1.TabPages.Add(tabPage2);
        button1 = new Button { Text = "OK", Location = new Point(405, 250), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        Controls.Add(tabControl1);
        Controls.Add(button1);
        AcceptButton = button1;
        ClientSize = new Size(492, 285);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Import";
    }
}
