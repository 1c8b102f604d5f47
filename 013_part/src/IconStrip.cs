using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Both image arrays are null until assigned; pressed starts as false.
/// </summary>
internal class IconStrip : PictureBox
{
    private Image[] normalImages;
    private Image[] hoverImages;
    private bool pressed;
}
