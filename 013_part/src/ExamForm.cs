using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

public partial class ExamForm : Form
{
    /// <summary>
    /// Layout constants are compile-time values, so every use is fixed when the code is built.
    /// </summary>
    const int OFFSETN = 10;
    const int OFFSETH = 30;
    const int OFFSETV = 4;
    const int SIZE_CHECKBOX = 29;
    const int PADDING_X = 45;
    const int PADDING_Y = 28;
    const int PADDING_W = 40;
    const int PADDING_H = 20;

    private System.ComponentModel.IContainer components;
    private Label label2;
    private Label label3;
    private ThemedButton buttonGrade;
    private ThemedButton buttonStart;
    private CheckBox checkBoxShowAnswer;
    private Label labelTitle;
    private Label labelTime;
    private Label labelCount;
    private Label labelProgress;
    private Label labelTip;
    private Button buttonFirst;
    private Button buttonPrevious;
    private Button buttonNext;
    private Button buttonLast;
    private Button buttonSubmit;
    private Button buttonExit;
    private Label labelQuestion;
    private WebBrowser webBrowserQuestion;
    private Label labelTimer;
    /// <summary>
    /// The type is written out in full because System.Timers is also imported, and a bare Timer
    /// would be ambiguous between the two namespaces.
    /// </summary>
    private System.Windows.Forms.Timer timerCountdown;
    private Panel panel_normal;
    private Panel panel_result;
    private Panel panel_detail;
    private Button buttonReset;
    private Label labelResult;
    private Button buttonClose;

    private Slot2 paper;
    private int mode;
    private bool modeing;
    private float len_percent;
    private float wid_percent;
    private DateTime shooseTime;
    private int needingView;
    private int needingScore;
    private int needingSchoolYear;
    private string needingPaperClass;
    private List<ItemDetails> gradeViews;
    private List<ItemDetails> gradeNeedings;
    private List<Button> gradeButtons;
    private List<Label> gradeResults;
    private Font activeFont;
    private Font normalFont;
    private ItemDetails selectedGradeNeeding;
    private List<string> ResultDetails;
    private bool RunningTime;
    private bool checkBoxPass;
    private ViewMode secondaryMode;
    private string activeKey;
    /// <summary>
    /// This field named Alignment is typed ViewMode, not Alignment.
    /// </summary>
    public ViewMode Alignment;

    public ExamForm() :
        base()
    {
        // Controls are created here, so no field above may be used before this call returns.
        InitializeComponent();
    }
}
