public class AppSettings
{
    /// <summary>
    /// Static, so there is one value per process.
    /// </summary>
    public static string AppPath;
    public static string UserPath;
}
