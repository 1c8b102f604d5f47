using System.Collections.Generic;

/// <summary>
/// Files is public and null until assigned; checksum defaults to 0.
/// </summary>
public class BundleManifest
{
    public List<string> Files;
    private Options options;
    private int productId;
    private Placement placement;
    private Anchor anchor;
    private int checksum;
}
