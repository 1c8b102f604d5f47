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
}
