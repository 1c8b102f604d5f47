using System.Collections.Generic;

/// <summary>
/// Files is public and null until assigned; width and height default to 0.
/// </summary>
public class BuildPlan
{
    public List<string> Files;
    private Options options;
    private int productId;
    private string name;
    private Placement placement;
    private Anchor anchor;
    private int width;
    private int height;
    private string outputPath;
}
