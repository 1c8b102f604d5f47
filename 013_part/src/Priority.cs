/// <summary>
/// Low is 0, so a ResultEntry with no priority set counts as Low.
/// </summary>
public enum Priority : int
{
    Low = 0,
    Normal = 1,
    High = 2,
}
