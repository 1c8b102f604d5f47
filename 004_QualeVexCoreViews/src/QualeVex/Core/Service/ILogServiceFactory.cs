namespace QualeVex.Core.Service
{
    /// <summary>
    /// Hands out the host's loggers; the host registers it. The views ask for it and take their
    /// loggers from log4net directly.
    /// </summary>
    public interface ILogServiceFactory
    {
    }
}
