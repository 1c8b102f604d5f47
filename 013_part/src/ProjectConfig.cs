using System.Collections.Generic;

/// <summary>
/// RecordLists, Releases and Groups are null until assigned, so test them before iterating.
/// </summary>
public class ProjectConfig
{
    public int Width;
    public int Height;
    public int Zoom;
    public Category Category;
    public int ProductId;
    public string Name;
    public string[] Groups;
    public string Author;
    public string Model;
    public string Manufacturer;
    public string Version;
    public string Files;
    public int Checksum;
    public List<RecordList> RecordLists;
    public List<AppRelease> Releases;
}
