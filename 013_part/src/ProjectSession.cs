using System.Collections.Generic;

/// <summary>
/// Records is the only public member; the rest is private session state.
/// </summary>
public class ProjectSession
{
    public List<Record> Records;
    private Options options;
    private string projectPath;
    private Journal journal;
    private Archive archive;
    private Tracker tracker;
    private string projectName;
    private int width;
    private int height;
    private string outputPath;
}
