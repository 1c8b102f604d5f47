namespace QualeVex.Core.Service
{
    /// <summary>
    /// What the user allows the add-ins to do over the network.
    /// </summary>
    public interface ICallHomePolicy
    {
        bool InstallUpdates { get; }

        bool ReadData { get; }

        bool SendTelemetry { get; }

        bool UseLicenseServer { get; }
    }
}
