using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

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
}
