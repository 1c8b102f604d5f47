/// <summary>
/// Log detail levels, from None (0) up to Verbose (3), passed to ILogger.writeLog.
/// </summary>
public enum LogLevel
{
    None = 0,
    Error = 1,
    Information = 2,
    Verbose = 3,
}
