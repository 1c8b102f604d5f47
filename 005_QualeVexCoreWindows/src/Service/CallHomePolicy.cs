/*
 * Reads four call-home switches from the current user's registry once at construction, passing
 * true as the fallback for each, and logs the resulting policy.
 */
namespace QualeVex.Core.Windows.Service
{
    using global::log4net;
    using global::QualeVex.Core.Service;

    internal class CallHomePolicy : ICallHomePolicy
    {
        private const string KeyName = @"HKEY_CURRENT_USER\Software\QualeVex\Common\CallHomePolicy";
        private const bool DefaultValue = true;
        private static readonly ILog Log = LogManager.GetLogger(nameof(CallHomePolicy));

        public CallHomePolicy()
        {
            // Values stay fixed for the instance's lifetime; later registry changes are seen only
            // by a new instance.
            InstallUpdates = RegistryHelper.GetBooleanValue(KeyName, @"InstallUpdates", DefaultValue);
            ReadData = RegistryHelper.GetBooleanValue(KeyName, @"ReadData", DefaultValue);
            SendTelemetry = RegistryHelper.GetBooleanValue(KeyName, @"SendTelemetry", DefaultValue);
            UseLicenseServer = RegistryHelper.GetBooleanValue(KeyName, @"UseLicenseServer", DefaultValue);
            // Logged at Info level through ToString, after all four properties are set.
            LogCallHomePolicy();
        }

        public bool InstallUpdates { get; }

        public bool ReadData { get; }

        public bool SendTelemetry { get; }

        public bool UseLicenseServer { get; }

        public override string ToString()
        {
            // Lowercases each bool so the text reads like JSON, e.g. { "InstallUpdates": true,
            // "ReadData": false, ... }.
            return "{" +
                   $" \"InstallUpdates\": {InstallUpdates.ToString().ToLower()}, " +
                   $"\"ReadData\": {ReadData.ToString().ToLower()}, " +
                   $"\"SendTelemetry\": {SendTelemetry.ToString().ToLower()}, " +
                   $"\"UseLicenseServer\": {UseLicenseServer.ToString().ToLower()}" +
                   " }";
        }

        private void LogCallHomePolicy()
        {
            Log.Info(ToString());
        }
    }
}
