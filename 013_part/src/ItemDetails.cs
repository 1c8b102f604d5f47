/// <summary>
/// A plain data record for one item: page and question counts, image and thumbnail formats, a float
/// score and duration, an answer flag, descriptive strings, sections and sizes, and a private
/// static array of field names shared by every instance.
/// </summary>
public class ItemDetails
{
    public int Id;
    public int PageCount;
    public int QuestionCount;
    public ImageFormat Format;
    public ImageFormat ThumbnailFormat;
    public float Score;
    public string Title;
    public string[] Keywords;
    public string Author;
    public string Source;
    public string Subject;
    public string Grade;
    public string Remark;
    public float Duration;
    public bool HasAnswer;
    public Section[] Sections;
    public SizeInfo[] Sizes;
    private static string[] fieldNames;
}
