using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class LauncherForm : Form
{
    private string version;
    /// <summary>
    /// Static, so this value is shared by every LauncherForm instance.
    /// </summary>
    private static bool started;
    /// <summary>
    /// One form per StatusCode; calling Add with a key already present throws.
    /// </summary>
    private Dictionary<StatusCode, Form> forms;
    private Point[] iconPositions;
    private Point[] labelPositions;
    private Point[] buttonPositions;
    private IContainer components;
    private Button minimizeButton;
    private Button closeButton;
    private Label titleLabel;
    private Label versionLabel;
    private Notice firstNotice;
    private LinkLabel helpLink;
    private Notice secondNotice;
    private Label statusLabel;
    private LinkLabel websiteLink;
    private Notice thirdNotice;
    private Panel headerPanel;
    private Panel bodyPanel;
    private Panel footerPanel;
    private Label footerLabel;
    private ImageButton openButton;
    private ImageButton newButton;
    private IconStrip iconStrip;
    private Panel contentPanel;
    private Label contentLabel;
    private PictureBox logoPicture;
    private Button settingsButton;
    private Button aboutButton;
    private Label hintLabel;
    private Label copyrightLabel;

    /// <summary>
    /// Binds to SendMessageW; the call blocks until the target window has handled the message.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
    public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Releases the mouse capture held by a window of the calling thread.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ReleaseCapture", CharSet = CharSet.Unicode)]
    public static extern bool ReleaseCapture();

    public LauncherForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        titleLabel = new Label { Text = Application.ProductName, Location = new Point(12, 12), AutoSize = true, ForeColor = Color.White };
        versionLabel = new Label { Text = "Version " + Application.ProductVersion, Location = new Point(200, 14), AutoSize = true, ForeColor = Color.White };
        minimizeButton = new Button { Text = "_", Location = new Point(560, 8), Size = new Size(32, 24), FlatStyle = FlatStyle.Flat, ForeColor = Color.White };
        closeButton = new Button { Text = "X", Location = new Point(598, 8), Size = new Size(32, 24), FlatStyle = FlatStyle.Flat, ForeColor = Color.White };
        headerPanel = new Panel { Dock = DockStyle.Top, Height = 40, BackColor = Color.SteelBlue };
        headerPanel.Controls.AddRange(new Control[] { titleLabel, versionLabel, minimizeButton, closeButton });
        footerLabel = new Label { Location = new Point(12, 8), AutoSize = true };
        copyrightLabel = new Label { Text = "Copyright", Location = new Point(400, 8), AutoSize = true };
        footerPanel = new Panel { Dock = DockStyle.Bottom, Height = 30 };
        footerPanel.Controls.AddRange(new Control[] { footerLabel, copyrightLabel });
        logoPicture = new PictureBox { Location = new Point(20, 20), Size = new Size(96, 96), BorderStyle = BorderStyle.FixedSingle };
        contentLabel = new Label { Dock = DockStyle.Fill };
        contentPanel = new Panel { Location = new Point(130, 20), Size = new Size(490, 96), BorderStyle = BorderStyle.FixedSingle };
        contentPanel.Controls.Add(contentLabel);
        openButton = new ImageButton { Location = new Point(20, 130), Size = new Size(120, 90), BorderStyle = BorderStyle.FixedSingle };
        newButton = new ImageButton { Location = new Point(150, 130), Size = new Size(120, 90), BorderStyle = BorderStyle.FixedSingle };
        iconStrip = new IconStrip { Location = new Point(290, 130), Size = new Size(330, 90), BorderStyle = BorderStyle.FixedSingle };
        firstNotice = new Notice { Location = new Point(20, 235), Size = new Size(260, 20) };
        secondNotice = new Notice { Location = new Point(20, 259), Size = new Size(260, 20) };
        thirdNotice = new Notice { Location = new Point(20, 283), Size = new Size(260, 20) };
        statusLabel = new Label { Location = new Point(20, 310), Size = new Size(260, 20) };
        hintLabel = new Label { Location = new Point(300, 235), Size = new Size(320, 40) };
        helpLink = new LinkLabel { Text = "Help", Location = new Point(300, 283), AutoSize = true };
        websiteLink = new LinkLabel { Text = "Website", Location = new Point(360, 283), AutoSize = true };
        settingsButton = new Button { Text = "Settings", Location = new Point(464, 305), Size = new Size(75, 23) };
        aboutButton = new Button { Text = "About", Location = new Point(545, 305), Size = new Size(75, 23) };
        bodyPanel = new Panel { Dock = DockStyle.Fill };
        bodyPanel.Controls.AddRange(new Control[] { logoPicture, contentPanel, openButton, newButton, iconStrip, firstNotice, secondNotice, thirdNotice, statusLabel, hintLabel, helpLink, websiteLink, settingsButton, aboutButton });
        minimizeButton.Click += minimizeButton_Click;
        closeButton.Click += closeButton_Click;
        settingsButton.Click += settingsButton_Click;
        aboutButton.Click += aboutButton_Click;
        Controls.Add(bodyPanel);
        Controls.Add(footerPanel);
        Controls.Add(headerPanel);
        ClientSize = new Size(640, 420);
        FormBorderStyle = FormBorderStyle.None;
        StartPosition = FormStartPosition.CenterScreen;
        Text = Application.ProductName;
    }

    private void minimizeButton_Click(object sender, EventArgs e)
    {
        WindowState = FormWindowState.Minimized;
    }

    private void closeButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void settingsButton_Click(object sender, EventArgs e)
    {
        using (SettingsForm form = new SettingsForm())
        {
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                AppState.CurrentBank = form.Bank;
            }
        }
    }

    private void aboutButton_Click(object sender, EventArgs e)
    {
        using (AboutForm form = new AboutForm())
        {
            form.ShowDialog(this);
        }
    }
}
