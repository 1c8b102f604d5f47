using System.Drawing;

/// <summary>
/// Each Bitmap owns a GDI+ handle, so dispose Image and HoverImage when an entry is dropped.
/// </summary>
public class ImageEntry
{
    public Placement Placement;
    public Anchor Anchor;
    public string Name;
    public string Path;
    public Bitmap Image;
    public Bitmap HoverImage;
}
