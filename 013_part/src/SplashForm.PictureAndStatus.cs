using System.ComponentModel;
using System.Windows.Forms;

public partial class SplashForm : Form
{
    private PictureBox splashPicture;
    private Label statusLabel;
    /// <summary>
    /// step and delay default to 0 until they are set.
    /// </summary>
    private int step;
    private int delay;
    private Anchor anchor;
}
