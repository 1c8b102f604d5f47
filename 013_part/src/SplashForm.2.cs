using System.ComponentModel;
using System.Windows.Forms;

public class SplashForm : Form
{
    private IContainer components;
    private PictureBox splashPicture;
    private Label statusLabel;
    /// <summary>
    /// progress, step and delay all default to 0 until they are set.
    /// </summary>
    private int progress;
    private int step;
    private int delay;
    private Anchor anchor;
}
