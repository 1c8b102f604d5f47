/*
 * Exposes the static RegistryHelper registry calls through the IRegistryService interface, passing
 * every argument and result through unchanged, so registry access can be supplied as an
 * IRegistryService instance.
 */
namespace QualeVex.Core.Windows.Service
{
    using global::QualeVex.Core.Service;

    internal class RegistryService : IRegistryService
    {
        public bool GetBooleanValue(string keyName, string valueName, bool defaultValue)
        {
            return RegistryHelper.GetBooleanValue(keyName, valueName, defaultValue);
        }

        /// <summary>
        /// This overload takes no default and returns a nullable bool, leaving the choice of
        /// fallback to the caller.
        /// </summary>
        public bool? GetBooleanValue(string keyName, string valueName)
        {
            return RegistryHelper.GetBooleanValue(keyName, valueName);
        }

        public string GetStringValue(string keyName, string valueName, string defaultValue)
        {
            return RegistryHelper.GetStringValue(keyName, valueName, defaultValue);
        }

        public bool TryDeleteRegistryValue(string keyName, string valueName)
        {
            return RegistryHelper.TryDeleteRegistryValue(keyName, valueName);
        }

        /// <summary>
        /// The nullable value is passed through as is; how null is stored is left to
        /// RegistryHelper.
        /// </summary>
        public bool TrySetBooleanValue(string keyName, string valueName, bool? value)
        {
            return RegistryHelper.TrySetBooleanValue(keyName, valueName, value);
        }

        public bool TrySetStringValue(string keyName, string valueName, string value)
        {
            return RegistryHelper.TrySetStringValue(keyName, valueName, value);
        }
    }
}
