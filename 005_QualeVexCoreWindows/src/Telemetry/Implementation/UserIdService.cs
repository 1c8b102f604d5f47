/*
 * Returns a persistent per-user telemetry id from the registry, creating and storing a new GUID
 * when none is stored.
 */
namespace QualeVex.Core.Windows.Telemetry.Implementation
{
    using global::System;
    using global::QualeVex.Core.Telemetry;

    internal class UserIdService : IUserIdService
    {
        private const string KeyName = @"HKEY_CURRENT_USER\Software\QualeVex\Common\Telemetry";
        private const string ValueName = @"UserId";
        private const string ErrorUserId = @"registry-error";

        public string GetUserId()
        {
            var userId = RegistryHelper.GetStringValue(KeyName, ValueName, string.Empty);
            if (string.IsNullOrEmpty(userId))
            {
                userId = Guid.NewGuid().ToString();
                if (!RegistryHelper.TrySetStringValue(KeyName, ValueName, userId))
                {
                    // The new GUID is discarded when it cannot be stored, so each such call
                    // returns registry-error and the next call tries again.
                    userId = ErrorUserId;
                }
            }

            return userId;
        }
    }
}
