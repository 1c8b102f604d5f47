/// <summary>
/// An int-backed enum with eleven members, Format0 to Format10, each equal to its numeric suffix.
/// </summary>
public enum ImageFormat : int
{
    Format0 = 0,
    Format1 = 1,
    Format2 = 2,
    Format3 = 3,
    Format4 = 4,
    Format5 = 5,
    Format6 = 6,
    Format7 = 7,
    Format8 = 8,
    Format9 = 9,
    Format10 = 10,
}
