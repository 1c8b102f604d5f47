/// <summary>
/// Id defaults to 0, and Name and Path start as null.
/// </summary>
public class FileEntry
{
    public int Id;
    public string Name;
    public string Path;
}
