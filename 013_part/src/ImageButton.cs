using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Keeps its normal and hover images apart from the PictureBox Image property.
/// </summary>
internal class ImageButton : PictureBox
{
    private Image normalImage;
    private Image hoverImage;
}
