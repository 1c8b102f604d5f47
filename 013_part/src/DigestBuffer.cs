/*
 * Keeps a readonly word array alongside a private overlay that views one 64-bit value as two
 * 32-bit halves.
 */
using System.Runtime.InteropServices;

public class DigestBuffer
{
    /// <summary>
    /// Low and High share storage with Value; on little-endian hardware 0x100000002 gives Low 2 and
    /// High 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct Overlay64
    {
        [FieldOffset(0)]
        public ulong Value;
        [FieldOffset(0)]
        public uint Low;
        [FieldOffset(4)]
        public uint High;
    }

    private readonly uint[] words;
}
