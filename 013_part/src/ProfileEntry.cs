public partial class ProfileEntry
{
    /// <summary>
    /// Every field here is private, so outside code cannot reach them directly.
    /// </summary>
    private Difficulty difficulty;
    private int id;
    private string name;
    private string title;
    private int count;
    private string author;
    private string source;
    private string remark;
    private LicenseState state;
}
