/// <summary>
/// A plain data holder for one chapter: its own and parent ids, bank and class, page and item
/// counts, image format, file name, keywords, descriptive text and an integer score.
/// </summary>
public class ChapterDetails
{
    public string Title;
    public int Id;
    public int ParentId;
    public PaperBank Bank;
    public PaperClass PaperClass;
    public int PageCount;
    public int ItemCount;
    public ImageFormat Format;
    public string FileName;
    public string[] Keywords;
    public string Author;
    public string Source;
    public string Remark;
    public int Score;
    public string Subject;
}
