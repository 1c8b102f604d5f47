namespace QualeVex.Core.Windows.Service
{
    /// <summary>
    /// The owner and organization Windows was registered to; empty where the registry holds none.
    /// </summary>
    internal static class WindowsRegistryContact
    {
        private const string KeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static Contact ReadFromRegistry()
        {
            return new Contact(
                RegistryHelper.GetStringValue(KeyName, "RegisteredOwner", string.Empty),
                RegistryHelper.GetStringValue(KeyName, "RegisteredOrganization", string.Empty));
        }
    }
}
