/*
 * Reads, writes and deletes single registry values, each addressed by a full key path such as
 * HKEY_CURRENT_USER\Software\... plus a value name. Reads fall back to the caller's default when
 * the key or value is missing or reading throws. Writes go through Registry.SetValue, and a null
 * value turns a write into a delete through RegistryKeyName. Registry errors are logged and
 * reported as a default or a false result rather than thrown.
 */
using System;
using log4net;
using Microsoft.Win32;

namespace QualeVex.Core.Windows
{
    public static class RegistryHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(RegistryHelper));

        public static bool GetBooleanValue(string keyName, string valueName, bool defaultValue)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException(nameof(keyName));
            }

            if (valueName == null)
            {
                throw new ArgumentNullException(nameof(valueName));
            }

            // DWORD data converts to true when nonzero. String data must read True or False (in
            // any case); otherwise Convert.ToBoolean throws, and that exception is not caught
            // here.
            var result = GetRegistryValue(keyName, valueName, defaultValue);
            return Convert.ToBoolean(result);
        }

        public static bool? GetBooleanValue(string keyName, string valueName)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException(nameof(keyName));
            }

            if (valueName == null)
            {
                throw new ArgumentNullException(nameof(valueName));
            }

            var result = GetRegistryValue(keyName, valueName, null);
            // Null means the value or key is absent or could not be read, which lets callers tell
            // "unset" apart from false.
            return result == null ? (bool?)null : Convert.ToBoolean(result);
        }

        public static string GetStringValue(string keyName, string valueName, string defaultValue)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException(nameof(keyName));
            }

            if (valueName == null)
            {
                throw new ArgumentNullException(nameof(valueName));
            }

            var result = GetRegistryValue(keyName, valueName, defaultValue);
            // Non-string data comes back as its ToString text, so a DWORD 1 becomes "1".
            return result?.ToString();
        }

        private static object GetRegistryValue(string keyName, string valueName, object defaultValue)
        {
            try
            {
                // Registry.GetValue returns null when the key itself doesn't exist, and returns
                // the default when only the value is missing; the ?? makes both cases give the
                // default.
                return Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
            }
            catch (Exception ex)
            {
                Log.Error($"Unexpected error reading '{keyName}\\{valueName}' from registry.", ex);
            }

            return defaultValue;
        }

        public static bool TryDeleteRegistryValue(string keyName, string valueName)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException(nameof(keyName));
            }

            if (valueName == null)
            {
                throw new ArgumentNullException(nameof(valueName));
            }

            try
            {
                // An unknown hive prefix, or a key that can't be opened (using the null key
                // throws), ends in the catch and gives false. A missing value counts as success
                // because DeleteValue is told not to throw.
                var keyNameInfo = new RegistryKeyName(keyName);
                using (var key = keyNameInfo.OpenRegistryKey(true))
                {
                    key.DeleteValue(valueName, false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Unexpected error removing registry value '{keyName}\\{valueName}'.", ex);
                return false;
            }
        }

        public static bool TrySetBooleanValue(string keyName, string valueName, bool? value)
        {
            if (keyName == null) throw new ArgumentNullException(nameof(keyName));
            if (valueName == null) throw new ArgumentNullException(nameof(valueName));

            if (value == null)
            {
                return TryDeleteRegistryValue(keyName, valueName);
            }

            // A boolean is stored as a DWORD: true becomes 1 and false becomes 0.
            return TrySetRegistryValue(keyName, valueName, Convert.ToInt32(value), RegistryValueKind.DWord);
        }

        public static bool TrySetStringValue(string keyName, string valueName, string value)
        {
            if (keyName == null) throw new ArgumentNullException(nameof(keyName));
            if (valueName == null) throw new ArgumentNullException(nameof(valueName));

            if (value == null)
            {
                return TryDeleteRegistryValue(keyName, valueName);
            }

            return TrySetRegistryValue(keyName, valueName, value, RegistryValueKind.String);
        }

        private static bool TrySetRegistryValue(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            try
            {
                // Registry.SetValue creates the key if it doesn't exist, so a write, unlike a
                // delete, doesn't need the key to be present.
                Registry.SetValue(keyName, valueName, value, valueKind);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Unexpected error writing '{value}' to registry value '{keyName}\\{valueName}'.", ex);
                return false;
            }
        }
    }
}
