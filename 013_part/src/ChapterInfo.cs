/// <summary>
/// A plain data holder that pairs a numeric id with a name, a description and a file name.
/// </summary>
public class ChapterInfo
{
    public int Id;
    public string Name;
    public string Description;
    public string FileName;
}
