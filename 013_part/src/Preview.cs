/*
 * Holds the title, description, file name and bitmap image for one previewed entry.
 */
using System.Drawing;

public class Preview
{
    public string Title;
    public string Description;
    public string FileName;
    public Bitmap Image;
}
