/// <summary>
/// Holds one private static string, null until something assigns it.
/// </summary>
internal class Defaults
{
    private static string cachedText;
}
