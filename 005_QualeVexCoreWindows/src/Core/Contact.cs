namespace QualeVex.Core
{
    /// <summary>
    /// The person and organization the product is registered to.
    /// </summary>
    public class Contact
    {
        public Contact(string name, string organization)
        {
            Name = name ?? string.Empty;
            Organization = organization ?? string.Empty;
        }

        public string Name { get; }

        public string Organization { get; }
    }

    public interface IContactFactory
    {
        Contact ReadFromRegistry();
    }
}
