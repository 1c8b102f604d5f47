using System.ComponentModel;
using System.Windows.Forms;
using WCommLib;

public class AboutDialog : Form
{
    /// <summary>
    /// Starts null, so any disposal code must check it before disposing the container.
    /// </summary>
    private IContainer components = null;
    private Label nameLabel;
    private Label versionLabel;
    private Label copyrightLabel;
    private Label licenseLabel;
    private Label holderLabel;
    private Label planLabel;
    private LinkLabel websiteLinkLabel;
    private Label contactLabel;
    private PictureBox logoPictureBox;
    private Label infoLabel;
    private PictureBox iconPictureBox;
    private Label noteLabel;
    private Button okButton;
}
