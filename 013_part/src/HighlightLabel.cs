/*
 * A Label subclass that tracks hover and selection flags, with two static pens shared by every
 * instance.
 */
using System.Drawing;
using System.Windows.Forms;

public class HighlightLabel : Label
{
    private bool isHovered;
    private bool isSelected;
    private static Pen normalPen;
    private static Pen highlightPen;
}
