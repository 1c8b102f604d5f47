/// <summary>
/// Names and Files are public arrays and are null until assigned.
/// </summary>
public class ExportPlan
{
    public string[] Names;
    public FileEntry[] Files;
    private int productId;
    private int versionNumber;
    private Category category;
    private int checksum;
    private string name;
    private string author;
    private string model;
    private string manufacturer;
    private string version;
    private int zoom;
}
