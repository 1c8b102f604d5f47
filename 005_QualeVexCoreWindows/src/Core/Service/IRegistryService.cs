namespace QualeVex.Core.Service
{
    /// <summary>
    /// Reads and writes single registry values; keyName is a full path such as
    /// HKEY_CURRENT_USER\Software\X.
    /// </summary>
    public interface IRegistryService
    {
        bool GetBooleanValue(string keyName, string valueName, bool defaultValue);

        bool? GetBooleanValue(string keyName, string valueName);

        string GetStringValue(string keyName, string valueName, string defaultValue);

        bool TryDeleteRegistryValue(string keyName, string valueName);

        bool TrySetBooleanValue(string keyName, string valueName, bool? value);

        bool TrySetStringValue(string keyName, string valueName, string value);
    }
}
