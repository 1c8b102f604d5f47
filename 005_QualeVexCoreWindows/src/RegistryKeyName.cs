/*
 * Holds a registry key address in split form (hive, base key name, subkey path and full name) and
 * opens the key or reads its values on demand. It can be built from a full path string or from a
 * hive plus a subkey, and both constructors derive the missing parts so all four properties are
 * set. Reads don't throw on registry errors: a key that can't be opened or a value that can't be
 * read is logged and replaced by an empty list or by a RegistryValue carrying the default.
 * Equality and hashing use only the full name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel;

using log4net;

using Microsoft.Win32;

namespace QualeVex.Core.Windows
{
    public class RegistryKeyName
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(RegistryKeyName));

        /// <summary>
        /// Example: "hkey_local_machine\Software\App" gives Hive LocalMachine, BaseKeyName
        /// "HKEY_LOCAL_MACHINE" and SubKeyName "Software\App", while KeyName keeps the text as
        /// given. A path with no backslash gives an empty SubKeyName, and an unknown prefix throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public RegistryKeyName(string keyName)
        {
            KeyName = keyName ?? throw new ArgumentNullException(nameof(keyName));
            Hive = GetRegistryHive(KeyName);
            BaseKeyName = GetBaseKeyName(Hive);
            SubKeyName = GetSubKeyName(KeyName);
        }

        public RegistryKeyName(RegistryHive hive, string subKeyName)
        {
            // Rejects numeric casts that match no RegistryHive member before any name lookup is
            // attempted.
            if (!Enum.IsDefined(typeof(RegistryHive), hive))
            {
                throw new InvalidEnumArgumentException(nameof(hive), (int)hive, typeof(RegistryHive));
            }

            Hive = hive;
            SubKeyName = subKeyName ?? throw new ArgumentNullException(nameof(subKeyName));
            KeyName = GetKeyName(Hive, SubKeyName);
            BaseKeyName = GetBaseKeyName(Hive);
        }

        public RegistryHive Hive { get; }

        public string KeyName { get; }

        public string BaseKeyName { get; }

        public string SubKeyName { get; }

        public RegistryKey OpenRegistryKey(bool writable = false)
        {
            return RegistryKeyName.OpenRegistryKey(Hive, SubKeyName, writable);
        }

        /// <summary>
        /// ToList runs inside the using so every value is read before the key is disposed; a
        /// deferred Select would read from a closed key. A key that can't be opened yields an empty
        /// sequence.
        /// </summary>
        public IEnumerable<RegistryValue> GetRegistryValues()
        {
            using (var registryKey = OpenRegistryKey(false))
            {
                return registryKey == null
                    ? Enumerable.Empty<RegistryValue>()
                    : SafelyGetValueNames(registryKey)
                        .Select(valueName => SafelyGetValue(registryKey, valueName))
                        .ToList();
            }
        }

        /// <summary>
        /// Always returns a RegistryValue and never null; if the key or the value can't be read,
        /// the result carries defaultValue.
        /// </summary>
        public RegistryValue GetRegistryValue(string valueName, object defaultValue = null)
        {
            using (var registryKey = OpenRegistryKey(false))
            {
                return SafelyGetValue(registryKey, valueName, defaultValue);
            }
        }

        public override string ToString()
        {
            return KeyName;
        }

        public override bool Equals(object obj)
        {
            var other = obj as RegistryKeyName;
            if (other == null)
            {
                return false;
            }

            // Uses ordinal comparison on the full name, which matches GetHashCode below so the
            // type behaves consistently as a dictionary key.
            return KeyName.Equals(other.KeyName);
        }

        public override int GetHashCode()
        {
            return KeyName.GetHashCode();
        }

        private static IEnumerable<string> SafelyGetValueNames(RegistryKey key)
        {
            if (key == null)
            {
                return Enumerable.Empty<string>();
            }

            try
            {
                return key.GetValueNames();
            }
            catch (Exception ex)
            {
                Log.Error($"Unexpected error reading value names of '{key.Name}' from registry.", ex);
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Reads the data and its kind separately. GetValueKind throws when the value doesn't
        /// exist, so a missing value is logged and returned with defaultValue and the Unknown kind;
        /// the RegistryValue constructor then infers the kind from the default.
        /// </summary>
        private RegistryValue SafelyGetValue(RegistryKey key, string valueName, object defaultValue = null)
        {
            if (key == null)
            {
                return new RegistryValue(this, valueName, defaultValue, RegistryValueKind.Unknown);
            }

            try
            {
                var value = key.GetValue(valueName, defaultValue);
                var registryValueKind = key.GetValueKind(valueName);
                return new RegistryValue(this, valueName, value, registryValueKind);
            }
            catch (Exception ex)
            {
                Log.Error($"Unexpected error reading '{valueName}' of registry key '{key.Name}'.", ex);
            }

            return new RegistryValue(this, valueName, defaultValue, RegistryValueKind.Unknown);
        }

        /// <summary>
        /// Opens the hive with the default view and then the subkey. OpenSubKey returns null for a
        /// missing subkey, and any exception, such as denied access, is logged and also turned into
        /// null, so callers only need to test for null.
        /// </summary>
        private static RegistryKey OpenRegistryKey(RegistryHive hive, string subKeyName, bool writable = false)
        {
            try
            {
                return RegistryKey
                    .OpenBaseKey(hive, RegistryView.Default)
                    .OpenSubKey(subKeyName, writable);
            }
            catch (Exception ex)
            {
                string mode = writable ? "write" : "read";
                Log.Error($@"Unexpected error opening '{RegistryKeyName.GetBaseKeyName(hive)}\{subKeyName}' in {mode} mode.", ex);
                return null;
            }
        }

        /// <summary>
        /// Upper-cases with the invariant culture so the hive match below doesn't depend on the
        /// current culture.
        /// </summary>
        private static string GetBaseKeyName(string keyName)
        {
            var index = keyName.IndexOf('\\');
            return index != -1
                ? keyName.Substring(0, index).ToUpper(CultureInfo.InvariantCulture)
                : keyName.ToUpper(CultureInfo.InvariantCulture);
        }

        private static string GetBaseKeyName(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.ClassesRoot:
                    return "HKEY_CLASSES_ROOT";
                case RegistryHive.CurrentConfig:
                    return "HKEY_CURRENT_CONFIG";
                case RegistryHive.CurrentUser:
                    return "HKEY_CURRENT_USER";
                case RegistryHive.DynData:
                    return "HKEY_DYN_DATA";
                case RegistryHive.LocalMachine:
                    return "HKEY_LOCAL_MACHINE";
                case RegistryHive.PerformanceData:
                    return "HKEY_PERFORMANCE_DATA";
                case RegistryHive.Users:
                    return "HKEY_USERS";
            }

            // Reached only for a hive value that none of the cases above handles.
            throw new ArgumentOutOfRangeException(nameof(hive), hive, null);
        }

        private static string GetSubKeyName(string keyName)
        {
            var index = keyName.IndexOf('\\');
            return index != -1 && index != keyName.Length
                ? keyName.Substring(index + 1, keyName.Length - index - 1)
                : string.Empty;
        }

        private static string GetKeyName(RegistryHive hive, string subKeyName)
        {
            return GetBaseKeyName(hive) + @"\" + subKeyName;
        }

        private static RegistryHive GetRegistryHive(string keyName)
        {
            switch (GetBaseKeyName(keyName))
            {
                case "HKEY_CLASSES_ROOT":
                    return RegistryHive.ClassesRoot;
                case "HKEY_CURRENT_CONFIG":
                    return RegistryHive.CurrentConfig;
                case "HKEY_CURRENT_USER":
                    return RegistryHive.CurrentUser;
                case "HKEY_DYN_DATA":
                    return RegistryHive.DynData;
                case "HKEY_LOCAL_MACHINE":
                    return RegistryHive.LocalMachine;
                case "HKEY_PERFORMANCE_DATA":
                    return RegistryHive.PerformanceData;
                case "HKEY_USERS":
                    return RegistryHive.Users;
            }

            throw new ArgumentOutOfRangeException(nameof(keyName), keyName, null);
        }
    }
}
