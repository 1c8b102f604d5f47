/// <summary>
/// Normal is 0 and is the value of any unset field.
/// </summary>
public enum SizeMode : int
{
    Normal = 0,
    Stretch = 1,
    Zoom = 2,
}
