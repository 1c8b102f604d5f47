using System.Collections.Generic;
using System.Windows.Forms;

public class DocumentState
{
    private DigestBuffer digest;
    /// <summary>
    /// Readonly fixes only the reference; entries can still be added to and removed from offsets.
    /// </summary>
    private readonly Dictionary<string, uint> offsets;
    private long position;
}
