/// <summary>
/// An internal class holding one private static path string, null until assigned.
/// </summary>
internal class FontCache
{
    private static string cachePath;
}
