using System.Drawing;
using System.Windows.Forms;

public partial class ResultForm
{
    private void InitializeComponent()
    {
        labelTitle = new Label { Text = "Result", Location = new Point(12, 12), AutoSize = true };
        labelScore = new Label { Text = "Score:", Location = new Point(12, 40), AutoSize = true };
        labelTime = new Label { Text = "Time:", Location = new Point(12, 64), AutoSize = true };
        labelCorrect = new Label { Text = "Correct:", Location = new Point(12, 88), AutoSize = true };
        labelMessage = new Label { Location = new Point(12, 112), Size = new Size(260, 20) };
        buttonOk = new Button { Text = "OK", Location = new Point(197, 140), Size = new Size(75, 23), DialogResult = DialogResult.OK };
        Controls.AddRange(new Control[] { labelTitle, labelScore, labelTime, labelCorrect, labelMessage, buttonOk });
        AcceptButton = buttonOk;
        ClientSize = new Size(284, 175);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Result";
    }
}
