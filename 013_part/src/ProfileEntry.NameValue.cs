/// <summary>
/// Both strings start as null, so check them before use.
/// </summary>
public partial class ProfileEntry
{
    public string Name;
    public string Value;
}
