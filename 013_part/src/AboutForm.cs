using System.ComponentModel;
using System.Windows.Forms;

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
}
