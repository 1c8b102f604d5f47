using System.Collections.Generic;

internal class EntryRegistry
{
    /// <summary>
    /// Static and shared by the whole process. Dictionary does not allow concurrent writes, so fill
    /// it from one thread.
    /// </summary>
    public static Dictionary<Placement, List<ImageEntry>> Entries;
}
