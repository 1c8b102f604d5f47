/*
 * Builds a bank picker. For each PaperBank strictly between PAPER_BANK_NONE and PAPER_BANK_MAX, it
 * adds a picture box with a radio button beneath it into a four-column grid. It then sizes the
 * form and puts OK and Cancel under the last row. Checking a radio button stores that button's
 * list index in selectedIndex and its bank in Bank.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class SettingsForm : Form
{
    private IContainer components;
    private Button button1;
    private Button button2;
    private int columns;
    private int rows;
    private int itemWidth;
    private int itemHeight;
    private int selectedIndex;
    private List<PictureBox> pictureBoxes;
    private List<RadioButton> radioButtons;
    public PaperBank Bank;

    public SettingsForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        columns = 4;
        itemWidth = 120;
        itemHeight = 90;
        pictureBoxes = new List<PictureBox>();
        radioButtons = new List<RadioButton>();
        for (PaperBank bank = PaperBank.PAPER_BANK_NONE + 1; bank < PaperBank.PAPER_BANK_MAX; bank++)
        {
            int x = 12 + radioButtons.Count % columns * (itemWidth + 8);
            int y = 12 + radioButtons.Count / columns * (itemHeight + 8);
            PictureBox picture = new PictureBox { Location = new Point(x, y), Size = new Size(itemWidth, itemHeight - 24), BorderStyle = BorderStyle.FixedSingle };
            RadioButton radio = new RadioButton { Text = bank.ToString().Substring("PAPER_BANK_".Length), Tag = bank, Location = new Point(x, y + itemHeight - 22), AutoSize = true };
            radio.CheckedChanged += radioButton_CheckedChanged;
            pictureBoxes.Add(picture);
            radioButtons.Add(radio);
            Controls.Add(picture);
            Controls.Add(radio);
        }
        rows = (radioButtons.Count + columns - 1) / columns;
        int bottom = 12 + rows * (itemHeight + 8);
        button1 = new Button { Text = "OK", Location = new Point(columns * (itemWidth + 8) - 158, bottom), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        button2 = new Button { Text = "Cancel", Location = new Point(columns * (itemWidth + 8) - 77, bottom), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
        Controls.Add(button1);
        Controls.Add(button2);
        AcceptButton = button1;
        CancelButton = button2;
        ClientSize = new Size(columns * (itemWidth + 8) + 16, bottom + 35);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Question bank";
    }

    private void radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
        RadioButton radio = (RadioButton)sender;
        // CheckedChanged also fires for the button being unchecked, so only the newly checked
        // button updates the state.
        if (radio.Checked)
        {
            selectedIndex = radioButtons.IndexOf(radio);
            Bank = (PaperBank)radio.Tag;
        }
    }
}
