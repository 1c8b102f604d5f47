using System.Collections.Generic;

internal class ProfileStore
{
    /// <summary>
    /// Static; Add throws on a duplicate key, while the indexer replaces the existing entry.
    /// </summary>
    public static Dictionary<int, ProfileEntry> Profiles;
}
