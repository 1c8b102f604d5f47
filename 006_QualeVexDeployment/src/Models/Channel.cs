/*
 * Models an RSS channel holding one update item, built either from values or by parsing an XML
 * element, and written back out with ToXElement. Equality checks title, description and item,
 * while ordering looks only at the item.
 */
namespace QualeVex.Deployment.Models
{
    using System;
    using System.Xml.Linq;

    public class Channel : Element<Channel>
    {
        public Channel(string title, string description, Item item)
        {
            Title = title ?? throw new ArgumentNullException(nameof(title));
            Description = description ?? throw new ArgumentNullException(nameof(description));
            Item = item ?? throw new ArgumentNullException(nameof(item));
        }

        public Channel(XElement channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            if (channel.Name != Rss.channel)
            {
                throw new ArgumentException($"Element name must be '{Rss.channel}'.");
            }

            // A missing title or description throws ArgumentException; an empty element still
            // passes, since only null is rejected.
            Title = channel.Element(Rss.title)?.Value ?? throw new ArgumentException($"{Rss.title} element is missing.");
            Description = channel.Element(Rss.description)?.Value ?? throw new ArgumentException($"{Rss.description} element is missing.");

            // Element returns the first matching child, so any further item elements are ignored.
            var item = channel.Element(Rss.item) ?? throw new ArgumentException($"{Rss.item} element is missing.");
            Item = new Item(item);
        }

        public string Title { get; }
        public string Description { get; }
        public Item Item { get; }

        public override int CompareTo(Channel other)
        {
            if (other == null)
            {
                return 1;
            }

            // Ordering ignores Title and Description, so two channels can compare as 0 yet be
            // unequal.
            return Item.CompareTo(other.Item);
        }

        public override bool Equals(Channel other)
        {
            // Title and Description match without regard to case, using the invariant culture.
            return other == null
                ? false
                : string.Equals(Title, other.Title, DefaultComparison)
                && string.Equals(Description, other.Description, DefaultComparison)
                && Item.Equals(other.Item);
        }

        public override XElement ToXElement()
        {
            return new XElement(Rss.channel,
                new XAttribute(XNamespace.Xmlns + "sparkle", Rss.sparkle),
                new XElement(Rss.title, Title),
                new XElement(Rss.description, Description),
                Item.ToXElement());
        }
    }
}
