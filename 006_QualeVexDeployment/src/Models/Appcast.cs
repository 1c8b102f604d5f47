namespace QualeVex.Deployment.Models
{
    using System;
    using System.IO.Abstractions;
    using System.Xml.Linq;
    using QualeVex.Security.Cryptography;

    /// <summary>
    /// Root of an update feed: an rss element holding one channel and an optional signature.
    /// </summary>
    public class Appcast : Element<Appcast>
    {
        public Appcast(Channel channel, XElement signature = null)
        {
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
            Signature = signature;
        }

        public Appcast(XElement appcast)
        {
            if (appcast == null)
            {
                throw new ArgumentNullException(nameof(appcast));
            }

            // Names are compared with namespace, so an rss element in any namespace is rejected.
            if (appcast.Name != Rss.rss)
            {
                throw new ArgumentException($"Element name must be '{Rss.rss}'.");
            }

            var channel = appcast.Element(Rss.channel) ?? throw new ArgumentException($"{Rss.channel} element is missing.");

            Channel = new Channel(channel);
            // Null when the feed carries no signature.
            Signature = appcast.Element(DS.Signature);
        }

        public Channel Channel { get; }
        public XElement Signature { get; private set; }
        public Item Item => Channel.Item;
        public Enclosure Enclosure => Item.Enclosure;

        public override int CompareTo(Appcast other)
        {
            if (other == null)
            {
                return 1;
            }

            // Ordering and equality ignore the signature; two feeds differing only in signature
            // are equal.
            return Channel.CompareTo(other.Channel);
        }

        public override bool Equals(Appcast other)
        {
            return other == null ? false : Channel.Equals(other.Channel);
        }

        /// <summary>
        /// Serializes Appcast to XML document expected by WinSparkle
        /// </summary>
        /// <returns>XElement representation of current Appcast</returns>
        public override XElement ToXElement()
        {
            // The signature, when present, is written as the last child; a null signature adds
            // nothing.
            return new XElement(Rss.rss,
                new XAttribute(Rss.rssVersion, "2.0"),
                new XAttribute(XNamespace.Xmlns + "sparkle", Rss.sparkle),
                Channel.ToXElement(),
                Signature);
        }

        /// <summary>
        /// Sign Appcast with key o use for signing
        /// </summary>
        /// <param name="signer">Signer to use to set the signature</param>
        public void Sign(ISigner signer)
        {
            if (signer == null)
            {
                throw new ArgumentNullException(nameof(signer));
            }

            // Cleared first so ToXElement below serializes the feed without any old signature;
            // otherwise the old signature would be signed too.
            Signature = null;

            // The signer returns a signed document; only its signature element is kept and
            // reattached.
            Signature = signer.Sign(ToXElement(), "", "documentSignature")
                              .Element(DS.Signature);
        }

        /// <summary>
        /// Verifies signature Appcast with verifier to use
        /// </summary>
        /// <param name="verifier">Verifier to use to verify the signature</param>
        /// <returns>True if verification success. False otherwise</returns>
        public bool Verify(IVerifier verifier)
        {
            if (verifier == null)
            {
                throw new ArgumentNullException(nameof(verifier));
            }

            // Serializes the feed including its stored signature; an unsigned feed is passed to
            // the verifier as is.
            return verifier.Verify(ToXElement(), "documentSignature");
        }

        /// <summary>
        /// Creates Appcast from XML file
        /// </summary>
        /// <param name="fileSystem">File System</param>
        /// <param name="path">Path to XML file to load Appcast</param>
        /// <returns>Instance of Appcast loaded from specified XML file</returns>
        public static Appcast FromFile(IFileSystem fileSystem, string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            // Reads the whole file as text; a null fileSystem throws NullReferenceException, not
            // ArgumentNullException.
            return new Appcast(XElement.Parse(fileSystem.File.ReadAllText(path)));
        }

        public bool IsUpdateOf(string version)
        {
            // Throws on null or text that is not a valid version, such as "1".
            return IsUpdateOf(new Version(version));
        }

        public bool IsUpdateOf(Version version)
        {
            if (version == null)
            {
                throw new ArgumentNullException(nameof(version));
            }

            // Strict comparison: an equal version is not an update. Version 1.2 is less than
            // 1.2.0, so unset parts count lower.
            return Enclosure.Version > version;
        }
    }
}
