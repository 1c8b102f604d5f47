using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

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

    public MessageForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        iconPicture = new PictureBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        titleLabel = new Label { Text = Application.ProductName, Dock = DockStyle.Fill };
        versionLabel = new Label { Text = "Version " + Application.ProductVersion, Dock = DockStyle.Fill };
        authorLabel = new Label { Text = "Author", Dock = DockStyle.Fill };
        infoLabel = new Label { Text = "Information", Dock = DockStyle.Fill };
        detailTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        okButton = new Button { Text = "OK", Anchor = AnchorStyles.Right, DialogResult = DialogResult.OK };
        layoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 6, Padding = new Padding(9) };
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
        layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
        for (int i = 0; i < 4; i++)
        {
            layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
        }
        layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
        layoutPanel.Controls.Add(iconPicture, 0, 0);
        layoutPanel.SetRowSpan(iconPicture, 6);
        layoutPanel.Controls.Add(titleLabel, 1, 0);
        layoutPanel.Controls.Add(versionLabel, 1, 1);
        layoutPanel.Controls.Add(authorLabel, 1, 2);
        layoutPanel.Controls.Add(infoLabel, 1, 3);
        layoutPanel.Controls.Add(detailTextBox, 1, 4);
        layoutPanel.Controls.Add(okButton, 1, 5);
        Controls.Add(layoutPanel);
        AcceptButton = okButton;
        ClientSize = new Size(420, 260);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "About";
    }
}
