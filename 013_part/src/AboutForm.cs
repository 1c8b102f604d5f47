using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class AboutForm : Form
{
    /// <summary>
    /// Holds designer-created disposables for this form.
    /// </summary>
    private IContainer components;
    private Label titleLabel;
    private Label versionLabel;
    private Label authorLabel;
    private Label dateLabel;
    private Label infoLabel;
    private Button okButton;

    public AboutForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        titleLabel = new Label { Text = Application.ProductName, Location = new Point(12, 12), AutoSize = true };
        versionLabel = new Label { Text = "Version " + Application.ProductVersion, Location = new Point(12, 36), AutoSize = true };
        authorLabel = new Label { Text = "Author", Location = new Point(12, 60), AutoSize = true };
        dateLabel = new Label { Text = "Date", Location = new Point(12, 84), AutoSize = true };
        infoLabel = new Label { Text = "Information", Location = new Point(12, 108), AutoSize = true };
        okButton = new Button { Text = "OK", Location = new Point(197, 140), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        Controls.AddRange(new Control[] { titleLabel, versionLabel, authorLabel, dateLabel, infoLabel, okButton });
        AcceptButton = okButton;
        ClientSize = new Size(284, 175);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "About";
    }
}
