/*
 * A serializable value type holding a sign and an array of uint words, plus static readonly
 * instances named zero, one, minusOne and two.
 */
using System;

[Serializable]
internal struct SerialBlock
{
    private readonly int sign;
    private readonly uint[] bits;
    private static readonly SerialBlock zero;
    private static readonly SerialBlock one;
    private static readonly SerialBlock minusOne;
    private static readonly SerialBlock two;
}
