using System.Drawing;
using System.Windows.Forms;

internal class ThumbnailBox : PictureBox
{
    /// <summary>
    /// One array per hover state, and both are null until assigned.
    /// </summary>
    private Image[] normalImages;
    private Image[] hoverImages;
    private bool hovered;
}

internal class ImagePreviewBox : PictureBox
{
    private Image normalImage;
    private Image hoverImage;
}

internal class NoteTextBox : TextBox
{
    /// <summary>
    /// Null until set.
    /// </summary>
    private string placeholder;
}
