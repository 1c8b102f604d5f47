/// <summary>
/// An internal class holding one private static string array of names, null until assigned.
/// </summary>
internal class ResourceCache
{
    private static string[] names;
}
