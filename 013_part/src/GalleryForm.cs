using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class GalleryForm : Form
{
    private IContainer components;
    private Button okButton;
    private Button cancelButton;
    private int columns;
    private int rows;
    private int itemWidth;
    private int itemHeight;
    private List<PictureBox> pictures;
    private List<RadioButton> radioButtons;
    /// <summary>
    /// Public, so the choice can still be read after the form closes.
    /// </summary>
    public Placement Placement;

    public GalleryForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        pictures = new List<PictureBox>();
        radioButtons = new List<RadioButton>();
        okButton = new Button { Text = "OK", Location = new Point(116, 226), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        cancelButton = new Button { Text = "Cancel", Location = new Point(197, 226), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
        Controls.AddRange(new Control[] { okButton, cancelButton });
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(284, 261);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Gallery";
    }
}
