/*
 * Holds the XML names used to read and write appcast feeds. Names built from the sparkle namespace
 * are namespace-qualified, so lookups such as Attribute(sparkleVersion) do not match an unprefixed
 * version attribute; the rss version attribute uses the plain name instead.
 */
namespace QualeVex.Deployment.Models
{
    using System.Xml.Linq;

    public static class Rss
    {
        /// <summary>
        /// Each model's ToXElement writes an xmlns:sparkle declaration pointing at this namespace.
        /// </summary>
        public static readonly XNamespace sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";

        public static readonly XName rss = "rss";
        public static readonly XName channel = "channel";
        public static readonly XName item = "item";
        public static readonly XName title = "title";
        public static readonly XName link = "link";
        public static readonly XName description = "description";
        public static readonly XName releaseNotesLink = sparkle + "releaseNotesLink";
        public static readonly XName pubDate = "pubDate";
        public static readonly XName enclosure = "enclosure";

        public static readonly XName rssVersion = "version";
        public static readonly XName url = "url";
        public static readonly XName sparkleVersion = sparkle + "version";
        public static readonly XName sparkleMinimumNetFrameworkVersion = sparkle + "minimumNetFrameworkVersion";
        public static readonly XName sparkleInstallerArguments = sparkle + "installerArguments";
        public static readonly XName length = "length";
        public static readonly XName type = "type";
    }
}
