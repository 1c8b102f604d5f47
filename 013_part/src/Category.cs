/// <summary>
/// Unknown is 0 and is what an unset Category field holds.
/// </summary>
public enum Category : int
{
    Unknown = 0,
    Motion = 1,
    Sensor = 2,
    Sound = 3,
    Display = 4,
    Logic = 5,
    Communication = 6,
    Other = 7,
}
