using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public class SettingsForm : Form
{
    private IContainer components;
    private Button button1;
    private Button button2;
    /// <summary>
    /// columns, rows and item sizes are ints that default to 0.
    /// </summary>
    private int columns;
    private int rows;
    private int itemWidth;
    private int itemHeight;
    /// <summary>
    /// selectedIndex also defaults to 0.
    /// </summary>
    private int selectedIndex;
    private List<PictureBox> pictureBoxes;
    private List<RadioButton> radioButtons;
    public PaperBank Bank;
}
