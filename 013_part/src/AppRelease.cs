/// <summary>
/// VersionCode and BuildNumber default to 0 when they are not set.
/// </summary>
public class AppRelease
{
    public int VersionCode;
    public int BuildNumber;
    public string VersionName;
    public string Notes;
}
