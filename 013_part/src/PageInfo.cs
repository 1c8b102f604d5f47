/*
 * Describes one page: its bank, class, title, subject and file name, plus full-size and thumbnail
 * bitmaps.
 */
using System.Drawing;

public class PageInfo
{
    public PaperBank Bank;
    public PaperClass PaperClass;
    public string Title;
    public string Subject;
    public string FileName;
    public Bitmap Image;
    public Bitmap Thumbnail;
}
