/*
 * Supplies contacts through IContactFactory by delegating to
 * WindowsRegistryContact.ReadFromRegistry.
 */
namespace QualeVex.Core.Windows.Service
{
    internal class WindowsRegistryContactFactory : IContactFactory
    {
        public Contact ReadFromRegistry()
        {
            return WindowsRegistryContact.ReadFromRegistry();
        }
    }
}
