/*
 * Represents one appcast release entry: title, release notes link, publication time and the
 * enclosure to download. Publication time is stored in UTC and written back in an RFC 822 style
 * format; items order first by enclosure version and then by publication time.
 */
namespace QualeVex.Deployment.Models
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using static QualeVex.Deployment.Models.Rss;

    public class Item : Element<Item>
    {
        /// <summary>
        /// K writes the offset of the value; for the UTC times used here that is Z.
        /// </summary>
        public const string Rfc822DateTimeFormat = "ddd, dd MMM yyyy HH:mm:ss K";

        public Item(XElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.Name != Rss.item)
            {
                throw new ArgumentException($"Element name must be '{Rss.item}'.");
            }

            Title = item.Element(Rss.title)?.Value ?? throw new ArgumentException("title is mising.");

            ReleaseNotesLink = item.Element(Rss.releaseNotesLink)?.Value ?? throw new ArgumentException("sparkle:releaseNotesLink is missing");

            // A pubDate that DateTime.Parse cannot read throws FormatException rather than
            // ArgumentException.
            PubDate = item.Element(Rss.pubDate)?.Value is string pubDate
                ? GetUniversalTime(pubDate)
                : throw new ArgumentException("pubDate is missing.");

            // Only the first enclosure child is used.
            var enclosure = item.Element(Rss.enclosure) ?? throw new ArgumentException("enclosure is missing.");
            Enclosure = new Enclosure(enclosure);
        }

        public Item(string title, string releaseNotesLink, string rfc822PubDate, Enclosure enclosure)
            : this(title, releaseNotesLink, GetUniversalTime(rfc822PubDate), enclosure)
        {
        }

        public Item(string title, string releaseNotesLink, DateTime pubDate, Enclosure enclosure)
        {
            Title = title ?? throw new ArgumentNullException(nameof(title));
            ReleaseNotesLink = releaseNotesLink ?? throw new ArgumentNullException(nameof(releaseNotesLink));
            // A DateTime of Unspecified kind is treated as local time here and shifted to UTC.
            PubDate = pubDate.ToUniversalTime();
            Enclosure = enclosure ?? throw new ArgumentNullException(nameof(enclosure));
        }

        public string Title { get; }
        public string ReleaseNotesLink { get; }
        public DateTime PubDate { get; }
        public Enclosure Enclosure { get; }

        public override int CompareTo(Item other)
        {
            if (other == null)
            {
                return 1;
            }

            var enclosureComparison = Enclosure.CompareTo(other.Enclosure);
            // Equal versions fall back to publication time, so of two 1.2.0 items the later one
            // sorts higher.
            return enclosureComparison == 0 ? PubDate.CompareTo(other.PubDate) : enclosureComparison;
        }

        public override bool Equals(Item other)
        {
            return other == null
                ? false
                : string.Equals(Title, other.Title, DefaultComparison)
                && string.Equals(ReleaseNotesLink, other.ReleaseNotesLink, DefaultComparison)
                && PubDate == other.PubDate
                && Enclosure.Equals(other.Enclosure);
        }

        public override XElement ToXElement()
        {
            return new XElement(Rss.item,
                new XAttribute(XNamespace.Xmlns + "sparkle", sparkle),
                new XElement(Rss.title, Title),
                new XElement(Rss.releaseNotesLink, ReleaseNotesLink),
                new XElement(Rss.pubDate, GetRfc822DateTime(PubDate)),
                Enclosure.ToXElement());
        }

        private static DateTime GetUniversalTime(string rfc822DateTime)
        {
            // AdjustToUniversal converts an offset in the text to UTC; a time with offset +02:00
            // is moved back two hours.
            return DateTime.Parse(rfc822DateTime, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal);
        }

        private static string GetRfc822DateTime(DateTime dateTime)
        {
            // Local or unspecified values are converted first, so the text reflects UTC.
            return dateTime.ToUniversalTime().ToString(Rfc822DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
        }
    }
}
