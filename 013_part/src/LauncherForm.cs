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
}
