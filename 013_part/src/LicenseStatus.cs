/// <summary>
/// Each non-zero value is a separate bit from 1 to 64, and Success is 0. The enum has no Flags
/// attribute, so a combined value prints as a number.
/// </summary>
public enum LicenseStatus : int
{
    Success = 0,
    MaxBuildExpired = 64,
    Invalid = 2,
    Corrupted = 1,
    BadHwid = 32,
    Blacklisted = 4,
    RunningTimeOver = 16,
    DateExpired = 8,
}
