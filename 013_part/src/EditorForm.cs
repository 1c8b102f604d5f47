using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ScintillaNet;

public class EditorForm : Form
{
    private const int MarginWidth = 16;
    private Scintilla editor;
    public ProjectConfig Config;
    private bool modified;
    /// <summary>
    /// Windows Forms controls may only be touched from the thread that created them, so code
    /// running on worker must go through Invoke.
    /// </summary>
    private bool running;
    private Thread worker;
    private string filePath;
    private string fileName;
    private Color highlightColor;
    private int lineCount;
    private IContainer components;
    private Panel editorPanel;
    private WebBrowser browser;
    private Panel toolPanel;
    private Panel buttonPanel;
    private Button saveButton;
    private Button runButton;
    private Button closeButton;
    private Panel outputPanel;
    private TextBox outputTextBox;
    private Button clearButton;

    private delegate void Callback();

    public EditorForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        editor = new Scintilla { Dock = DockStyle.Fill };
        browser = new WebBrowser { Dock = DockStyle.Right, Width = 240 };
        editorPanel = new Panel { Dock = DockStyle.Fill };
        editorPanel.Controls.Add(editor);
        editorPanel.Controls.Add(browser);
        saveButton = new Button { Text = "Save", Location = new Point(6, 6), Size = new Size(75, 23) };
        runButton = new Button { Text = "Run", Location = new Point(87, 6), Size = new Size(75, 23) };
        closeButton = new Button { Text = "Close", Location = new Point(168, 6), Size = new Size(75, 23) };
        buttonPanel = new Panel { Dock = DockStyle.Left, Width = 250 };
        buttonPanel.Controls.AddRange(new Control[] { saveButton, runButton, closeButton });
        toolPanel = new Panel { Dock = DockStyle.Top, Height = 35 };
        toolPanel.Controls.Add(buttonPanel);
        outputTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        clearButton = new Button { Text = "Clear", Dock = DockStyle.Right };
        outputPanel = new Panel { Dock = DockStyle.Bottom, Height = 120 };
        outputPanel.Controls.Add(outputTextBox);
        outputPanel.Controls.Add(clearButton);
        Controls.Add(editorPanel);
        Controls.Add(outputPanel);
        Controls.Add(toolPanel);
        ClientSize = new Size(800, 560);
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Editor";
    }
}
