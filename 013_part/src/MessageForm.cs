using System.ComponentModel;
using System.Windows.Forms;

internal class MessageForm : Form
{
    /// <summary>
    /// Holds designer-created disposables for this form.
    /// </summary>
    private IContainer components;
    private TableLayoutPanel layoutPanel;
    private PictureBox iconPicture;
    private Label titleLabel;
    private Label versionLabel;
    private Label authorLabel;
    private Label infoLabel;
    private TextBox detailTextBox;
    private Button okButton;
}
