/// <summary>
/// Idle is 0, so an unset status reads as Idle.
/// </summary>
public enum StatusCode : int
{
    Idle = 0,
    Connecting = 1,
    Connected = 2,
    Uploading = 3,
    Done = 4,
    Error = 5,
}
