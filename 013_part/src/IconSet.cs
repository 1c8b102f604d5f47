using System.Drawing;

/// <summary>
/// Each Bitmap owns a GDI+ handle and needs disposing when the set is dropped.
/// </summary>
public class IconSet
{
    public Bitmap Normal;
    public Bitmap Hover;
    public Bitmap Pressed;
}
