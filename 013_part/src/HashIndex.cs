using System.Collections.Generic;

public class HashIndex
{
    /// <summary>
    /// Readonly, so capacity is fixed once the constructor sets it.
    /// </summary>
    private readonly int capacity;
    private readonly List<uint> hashes;

    /// <summary>
    /// Declared out of numeric order; the numbers, not the order, define each kind, and None is the
    /// default 0.
    /// </summary>
    private enum HashKind : int
    {
        Sha1 = 2,
        Sha256 = 3,
        None = 0,
        Crc32 = 1,
    }
}
