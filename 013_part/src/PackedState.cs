/// <summary>
/// This is a struct, so a copy gets its own count, seed and finished but shares the same buffer
/// array.
/// </summary>
internal struct PackedState
{
    private int count;
    private uint seed;
    private uint[] buffer;
    private bool finished;
}
