using System.Drawing;
using System.Windows.Forms;

internal partial class StatusForm
{
    private void InitializeComponent()
    {
        logoPictureBox = new PictureBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        labelProductName = new Label { Text = Application.ProductName, Dock = DockStyle.Fill };
        labelVersion = new Label { Text = "Version " + Application.ProductVersion, Dock = DockStyle.Fill };
        labelCopyright = new Label { Text = "Copyright", Dock = DockStyle.Fill };
        labelCompanyName = new Label { Text = "Company", Dock = DockStyle.Fill };
        textBoxDescription = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        okButton = new Button { Text = "OK", Anchor = AnchorStyles.Right, DialogResult = DialogResult.OK };
        tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 6, Padding = new Padding(9) };
        tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
        tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
        for (int i = 0; i < 4; i++)
        {
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
        }
        tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
        tableLayoutPanel.Controls.Add(logoPictureBox, 0, 0);
        tableLayoutPanel.SetRowSpan(logoPictureBox, 6);
        tableLayoutPanel.Controls.Add(labelProductName, 1, 0);
        tableLayoutPanel.Controls.Add(labelVersion, 1, 1);
        tableLayoutPanel.Controls.Add(labelCopyright, 1, 2);
        tableLayoutPanel.Controls.Add(labelCompanyName, 1, 3);
        tableLayoutPanel.Controls.Add(textBoxDescription, 1, 4);
        tableLayoutPanel.Controls.Add(okButton, 1, 5);
        Controls.Add(tableLayoutPanel);
        AcceptButton = okButton;
        ClientSize = new Size(420, 260);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "About";
    }
}
