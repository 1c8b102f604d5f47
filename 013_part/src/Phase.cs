/// <summary>
/// Start is 0, the default of any unset Phase.
/// </summary>
public enum Phase : int
{
    Start = 0,
    End = 1,
}
