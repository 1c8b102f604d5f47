/// <summary>
/// Left is 0, so an unset field reads as Left.
/// </summary>
public enum TextAlignMode : int
{
    Left = 0,
    Center = 1,
    Right = 2,
}
