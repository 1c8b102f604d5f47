/*
 * Describes the downloadable update file of an appcast: its URL, version, minimum .NET Framework,
 * installer arguments, size, MIME type and optional signature. Instances come from code values or
 * from a parsed enclosure element, compare by Version alone, and serialize back with ToXElement.
 * Sign and Verify attach or check a signature over the file stream, which then travels as a child
 * element.
 */
namespace QualeVex.Deployment.Models
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using QualeVex.Security.Cryptography;
    using static QualeVex.Deployment.Models.Rss;

    public class Enclosure : Element<Enclosure>
    {
        /// <summary>
        /// Used when no minimum framework version is given, in both constructors.
        /// </summary>
        private static readonly Version DefaultMinimumNetFrameworkVersion = new Version(4, 6, 1);

        /// <summary>
        /// Controls whether ToXElement writes the minimum framework attribute; it is false only
        /// when a parsed element had none, so a round trip does not add the default.
        /// </summary>
        private readonly bool _renderMinimumNetFrameworkVersion;

        public Enclosure(string url, Version version, Version minimumNetFrameworkVersion = null, string installerArguments = "/passive", long length = 0,
            string type = "application/octet-stream", XElement signature = null)
        {
            // Zero passes and is the default; only negative sizes are rejected.
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            Url = url ?? throw new ArgumentNullException(nameof(url));
            Version = version ?? throw new ArgumentNullException(nameof(version));
            MinimumNetFrameworkVersion = minimumNetFrameworkVersion ?? DefaultMinimumNetFrameworkVersion;
            // Null is accepted here; ToXElement then omits the installer arguments attribute.
            InstallerArguments = installerArguments;
            Length = length;
            Type = type ?? throw new ArgumentNullException(nameof(type));
            Signature = signature;
            // Values from code always render the minimum framework attribute, even when the
            // default was filled in.
            _renderMinimumNetFrameworkVersion = true;
        }

        public Enclosure(XElement enclosure)
        {
            if (enclosure == null)
            {
                throw new ArgumentNullException(nameof(enclosure));
            }

            if (enclosure.Name != Rss.enclosure)
            {
                throw new ArgumentException($"Element name must be '{Rss.enclosure}'.");
            }

            Url = enclosure.Attribute(Rss.url)?.Value ?? throw new ArgumentException("url attribute is missing.");

            // new Version throws on text that is not a version such as 1.2.3.
            Version = enclosure.Attribute(Rss.sparkleVersion) is XAttribute versionAttribute
                ? new Version(versionAttribute.Value)
                : throw new ArgumentException("version attribute is missing.");

            if (enclosure.Attribute(Rss.sparkleMinimumNetFrameworkVersion) is XAttribute minNetFrameworkVersionAttribute)
            {
                // An unparseable value becomes int.MaxValue for each part, which compares greater
                // than any real framework version; the attribute is still written back, now with
                // that value.
                MinimumNetFrameworkVersion = Version.TryParse(minNetFrameworkVersionAttribute.Value, out var minNetFrameworkVersion)
                    ? minNetFrameworkVersion
                    : new Version(int.MaxValue, int.MaxValue, int.MaxValue);
                _renderMinimumNetFrameworkVersion = true;
            }
            else
            {
                MinimumNetFrameworkVersion = DefaultMinimumNetFrameworkVersion;
                _renderMinimumNetFrameworkVersion = false;
            }

            // Absent arguments give null, not the default of the other constructor.
            InstallerArguments = enclosure.Attribute(Rss.sparkleInstallerArguments)?.Value;

            // long.Parse throws FormatException on non-numeric text before the negative check
            // below runs.
            Length = enclosure.Attribute(Rss.length) is XAttribute lengthAttribute
                ? long.Parse(lengthAttribute.Value)
                : throw new ArgumentException("length attribute is missing.");

            if (Length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(enclosure), "length is negative.");
            }

            Type = enclosure.Attribute(Rss.type)?.Value ?? throw new ArgumentException("type attribute is missing.");

            // Null when the element carries no signature child.
            Signature = enclosure.Element(DS.Signature);
        }

        public string Url { get; }
        public Version Version { get; }
        public Version MinimumNetFrameworkVersion { get; }
        public string InstallerArguments { get; }
        public long Length { get; }
        public string Type { get; }
        public XElement Signature { get; private set; }

        public override int CompareTo(Enclosure other)
        {
            if (other == null)
            {
                return 1;
            }

            // Only Version decides order; 1.10.0 is greater than 1.9.0 because parts compare
            // numerically.
            return Version.CompareTo(other.Version);
        }

        public override bool Equals(Enclosure other)
        {
            // Version's == operator compares values, so two separately parsed 4.6.1 versions
            // match.
            return other == null
                ? false
                : string.Equals(Url, other.Url, StringComparison.InvariantCultureIgnoreCase)
                && Version.Equals(other.Version)
                && MinimumNetFrameworkVersion == other.MinimumNetFrameworkVersion
                && string.Equals(InstallerArguments, other.InstallerArguments, StringComparison.InvariantCultureIgnoreCase)
                && Length == other.Length
                && string.Equals(Type, other.Type, StringComparison.InvariantCultureIgnoreCase);
        }

        public override XElement ToXElement()
        {
            // The XElement constructor skips null content, which is how the optional attributes
            // and a missing signature drop out.
            return new XElement(enclosure,
                new XAttribute(XNamespace.Xmlns + "sparkle", sparkle),
                new XAttribute(url, Url),
                new XAttribute(sparkleVersion, Version),
                _renderMinimumNetFrameworkVersion ? new XAttribute(sparkleMinimumNetFrameworkVersion, MinimumNetFrameworkVersion) : null,
                InstallerArguments != null ? new XAttribute(sparkleInstallerArguments, InstallerArguments) : null,
                new XAttribute(length, Length),
                new XAttribute(type, Type),
                Signature);
        }

        /// <summary>
        /// Sets enclosure signature using signer for a specified stream
        /// </summary>
        /// <param name="signer">Signer to use to set the signature</param>
        /// <param name="stream">Data to sign</param>
        public void Sign(ISigner signer, Stream stream)
        {
            if (signer == null)
            {
                throw new ArgumentNullException(nameof(signer));
            }

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Replaces any earlier signature with the one the signer returns for the stream
            // contents.
            Signature = signer.Sign(stream, null, "fileSignature");
        }

        /// <summary>
        /// Verifies signature for a specified stream with verifier to use
        /// </summary>
        /// <param name="verifier">Verifier to use to verify the signature</param>
        /// <param name="stream">Data to verify signature against</param>
        /// <returns>True if verification success. False otherwise</returns>
        public bool Verify(IVerifier verifier, Stream stream)
        {
            if (verifier == null)
            {
                throw new ArgumentNullException(nameof(verifier));
            }

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Without a signature this returns false without calling the verifier.
            return Signature == null ? false : verifier.Verify(stream, Signature);
        }
    }
}
