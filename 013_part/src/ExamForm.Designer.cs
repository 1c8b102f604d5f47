using System.Drawing;
using System.Windows.Forms;

public partial class ExamForm
{
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        timerCountdown = new System.Windows.Forms.Timer(components) { Interval = 1000 };
        labelTitle = new Label { Location = new Point(12, 9), Size = new Size(500, 20) };
        labelTime = new Label { Text = "Time:", Location = new Point(520, 9), AutoSize = true };
        labelTimer = new Label { Text = "00:00", Location = new Point(570, 9), AutoSize = true };
        labelCount = new Label { Location = new Point(12, 33), AutoSize = true };
        labelProgress = new Label { Location = new Point(200, 33), AutoSize = true };
        labelQuestion = new Label { Text = "Question", Location = new Point(12, 57), AutoSize = true };
        webBrowserQuestion = new WebBrowser { Location = new Point(12, 76), Size = new Size(656, 300), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
        checkBoxShowAnswer = new CheckBox { Text = "Show answer", Location = new Point(12, 386), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        labelTip = new Label { Location = new Point(130, 388), Size = new Size(538, 20), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonFirst = new Button { Text = "First", Location = new Point(12, 414), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonPrevious = new Button { Text = "Previous", Location = new Point(93, 414), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonNext = new Button { Text = "Next", Location = new Point(174, 414), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonLast = new Button { Text = "Last", Location = new Point(255, 414), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonSubmit = new Button { Text = "Submit", Location = new Point(512, 414), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        buttonExit = new Button { Text = "Exit", Location = new Point(593, 414), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        label2 = new Label { Text = "Grade:", Location = new Point(12, 447), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonGrade = new ThemedButton { Text = "Grade", Location = new Point(60, 443), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        label3 = new Label { Text = "Start:", Location = new Point(150, 447), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        buttonStart = new ThemedButton { Text = "Start", Location = new Point(198, 443), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        panel_normal = new Panel { Dock = DockStyle.Fill };
        panel_normal.Controls.AddRange(new Control[] { labelTitle, labelTime, labelTimer, labelCount, labelProgress, labelQuestion, webBrowserQuestion, checkBoxShowAnswer, labelTip, buttonFirst, buttonPrevious, buttonNext, buttonLast, buttonSubmit, buttonExit, label2, buttonGrade, label3, buttonStart });
        labelResult = new Label { Location = new Point(12, 12), Size = new Size(656, 380), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
        buttonReset = new Button { Text = "Reset", Location = new Point(512, 443), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        buttonClose = new Button { Text = "Close", Location = new Point(593, 443), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        panel_result = new Panel { Dock = DockStyle.Fill, Visible = false };
        panel_result.Controls.AddRange(new Control[] { labelResult, buttonReset, buttonClose });
        panel_detail = new Panel { Dock = DockStyle.Fill, Visible = false };
        Controls.Add(panel_normal);
        Controls.Add(panel_result);
        Controls.Add(panel_detail);
        ClientSize = new Size(680, 478);
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Exam";
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
