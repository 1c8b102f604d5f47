namespace QualeVex.Core.Telemetry
{
    using System.Collections.Generic;

    /// <summary>
    /// The anonymous id that telemetry is sent under; it stays the same for the user.
    /// </summary>
    public interface IUserIdService
    {
        string GetUserId();
    }

    /// <summary>
    /// Named values sent with telemetry.
    /// </summary>
    public interface ITelemetryProperties : IDictionary<string, string>
    {
        string UserAgent { get; }
    }
}
