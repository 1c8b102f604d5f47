/*
 * A fixed-size About box built entirely in code, with a logo, an icon and a column of labels
 * spaced 24 pixels apart, closed by an OK button.
 */
using System.ComponentModel;
using System.Windows.Forms;
using WCommLib;
using System.Drawing;

public class AboutDialog : Form
{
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

    public AboutDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only the name and version labels read real values, taken from the application's product
    /// metadata; the other labels show fixed captions.
    /// </summary>
    private void InitializeComponent()
    {
        logoPictureBox = new PictureBox { Location = new Point(12, 12), Size = new Size(64, 64), BorderStyle = BorderStyle.FixedSingle };
        iconPictureBox = new PictureBox { Location = new Point(28, 90), Size = new Size(32, 32), BorderStyle = BorderStyle.FixedSingle };
        nameLabel = new Label { Text = Application.ProductName, Location = new Point(90, 12), AutoSize = true };
        versionLabel = new Label { Text = "Version " + Application.ProductVersion, Location = new Point(90, 36), AutoSize = true };
        copyrightLabel = new Label { Text = "Copyright", Location = new Point(90, 60), AutoSize = true };
        licenseLabel = new Label { Text = "Licence", Location = new Point(90, 84), AutoSize = true };
        holderLabel = new Label { Text = "Holder", Location = new Point(90, 108), AutoSize = true };
        planLabel = new Label { Text = "Plan", Location = new Point(90, 132), AutoSize = true };
        websiteLinkLabel = new LinkLabel { Text = "Website", Location = new Point(90, 156), AutoSize = true };
        contactLabel = new Label { Text = "Contact", Location = new Point(90, 180), AutoSize = true };
        infoLabel = new Label { Text = "Information", Location = new Point(90, 204), AutoSize = true };
        noteLabel = new Label { Text = "Note", Location = new Point(90, 228), AutoSize = true };
        okButton = new Button { Text = "OK", Location = new Point(277, 256), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        Controls.AddRange(new Control[] { logoPictureBox, iconPictureBox, nameLabel, versionLabel, copyrightLabel, licenseLabel, holderLabel, planLabel, websiteLinkLabel, contactLabel, infoLabel, noteLabel, okButton });
        AcceptButton = okButton;
        ClientSize = new Size(364, 291);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "About";
    }
}
