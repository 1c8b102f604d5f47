/*
 * Reports the installed .NET Framework 4.x version by reading the Release value from the local
 * machine registry and mapping that number to a version through a table of lower bounds. Version
 * 0.0 means "not found" on every failure path: missing key, missing value, or any exception while
 * reading.
 */
using System;
using Microsoft.Win32;

namespace QualeVex.Core.Windows
{
    public static class DotNetFrameworkHelper
    {
        private static readonly Version NoDotNetFrameworkVersion = new Version(0, 0);

        public static Version GetFrameworkVersion()
        {
            try
            {
                // The 32-bit view is opened explicitly so the result doesn't depend on the bitness
                // of the process. OpenSubKey returns null for a missing subkey, and the
                // null-conditional below handles that case.
                using (var localMachine32Key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var dotNetFrameworkVersionKey = localMachine32Key.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                {
                    var releaseKeyValue = dotNetFrameworkVersionKey?.GetValue("Release");
                    // The (int) cast expects DWORD data; data of another type throws here and
                    // lands in the catch, giving 0.0.
                    return releaseKeyValue != null
                        ? GetFrameworkVersion((int)releaseKeyValue)
                        : NoDotNetFrameworkVersion;
                }
            }
            catch (Exception)
            {
                return NoDotNetFrameworkVersion;
            }
        }

        /// <summary>
        /// Checks the thresholds from highest to lowest and returns the first one met, so each
        /// branch covers a range. For example, 461900 fails 528040, passes 461808 and yields 4.7.2,
        /// while anything under 378389 yields 0.0.
        /// </summary>
        public static Version GetFrameworkVersion(int releaseKey)
        {
            if (releaseKey >= 528040)
            {
                return new Version(4, 8);
            }

            if (releaseKey >= 461808)
            {
                return new Version(4, 7, 2);
            }

            if (releaseKey >= 461308)
            {
                return new Version(4, 7, 1);
            }

            if (releaseKey >= 460798)
            {
                return new Version(4, 7);
            }

            if (releaseKey >= 394802)
            {
                return new Version(4, 6, 2);
            }

            if (releaseKey >= 394254)
            {
                return new Version(4, 6, 1);
            }

            if (releaseKey >= 393295)
            {
                return new Version(4, 6);
            }

            if (releaseKey >= 379893)
            {
                return new Version(4, 5, 2);
            }

            if (releaseKey >= 378675)
            {
                return new Version(4, 5, 1);
            }

            if (releaseKey >= 378389)
            {
                return new Version(4, 5);
            }

            return NoDotNetFrameworkVersion;
        }
    }
}
