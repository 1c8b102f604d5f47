/// <summary>
/// Outcomes of an activation attempt; Ok is zero and each failure has a distinct code.
/// </summary>
public enum ActivationResult
{
    Ok = 0,
    NoConnection = 1,
    BadReply = 2,
    Banned = 3,
    Corrupted = 4,
    BadCode = 5,
    AlreadyUsed = 6,
    SerialUnknown = 7,
    Expired = 8,
    NotAvailable = 9
}
