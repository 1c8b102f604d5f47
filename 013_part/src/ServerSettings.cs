public class ServerSettings
{
    /// <summary>
    /// Static, so host and path are shared by every caller.
    /// </summary>
    private static string host;
    private static string path;
}
