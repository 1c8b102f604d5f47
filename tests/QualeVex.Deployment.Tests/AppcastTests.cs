using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using QualeVex.Deployment;
using QualeVex.Deployment.Models;
using QualeVex.Security.Cryptography;
using Xunit;

namespace QualeVex.Deployment.Tests
{
    public class AppcastTests
    {
        private const string Feed =
            @"<rss version='2.0' xmlns:sparkle='http://www.andymatuschak.org/xml-namespaces/sparkle'>
                <channel>
                  <title>Updates</title>
                  <description>Release feed</description>
                  <item>
                    <title>Version 1.3.0</title>
                    <sparkle:releaseNotesLink>https://updates.example/notes/1.3.0.html</sparkle:releaseNotesLink>
                    <pubDate>Tue, 05 Mar 2024 14:30:00 +0100</pubDate>
                    <enclosure url='https://updates.example/setup-1.3.0.msi' sparkle:version='1.3.0'
                               sparkle:installerArguments='/quiet' length='4096' type='application/x-msi' />
                  </item>
                </channel>
              </rss>";

        private static readonly RSA Key = RSA.Create();

        [Fact]
        public void ParsesAFeedAndWritesItBack()
        {
            var appcast = new Appcast(XElement.Parse(Feed));

            Assert.Equal("Updates", appcast.Channel.Title);
            Assert.Equal("https://updates.example/notes/1.3.0.html", appcast.Item.ReleaseNotesLink);
            Assert.Equal(new DateTime(2024, 3, 5, 13, 30, 0, DateTimeKind.Utc), appcast.Item.PubDate);
            Assert.Equal(new Version(1, 3, 0), appcast.Enclosure.Version);
            Assert.Equal("/quiet", appcast.Enclosure.InstallerArguments);
            Assert.Equal(new Version(4, 6, 1), appcast.Enclosure.MinimumNetFrameworkVersion);
            Assert.Null(appcast.Signature);

            var written = appcast.ToXElement();
            Assert.Equal("Tue, 05 Mar 2024 13:30:00 Z", written.Element("channel").Element("item").Element("pubDate").Value);
            Assert.Null(written.Descendants("enclosure").Single().Attribute(Rss.sparkleMinimumNetFrameworkVersion));
            Assert.Equal(appcast, new Appcast(written));
        }

        [Fact]
        public void IsAnUpdateOnlyOfOlderVersions()
        {
            var appcast = new Appcast(XElement.Parse(Feed));

            Assert.True(appcast.IsUpdateOf("1.2.9"));
            Assert.False(appcast.IsUpdateOf("1.3.0"));
            Assert.False(appcast.IsUpdateOf(new Version(2, 0)));
        }

        [Fact]
        public void RefusesAFeedMissingARequiredPart()
        {
            var noVersion = XElement.Parse(Feed);
            noVersion.Descendants("enclosure").Single().Attribute(Rss.sparkleVersion).Remove();
            Assert.Equal("version attribute is missing.", Assert.Throws<ArgumentException>(() => new Appcast(noVersion)).Message);

            var noNotes = XElement.Parse(Feed);
            noNotes.Descendants(Rss.releaseNotesLink).Single().Remove();
            Assert.Throws<ArgumentException>(() => new Appcast(noNotes));
        }

        [Fact]
        public void SignedFeedVerifiesFromItsFileAndATamperedOneDoesNot()
        {
            var appcast = new Appcast(XElement.Parse(Feed));
            appcast.Sign(new XmlDsigSigner(Key));
            Assert.Equal("documentSignature", appcast.Signature.Attribute("Id").Value);

            var path = Path.GetTempFileName();
            try
            {
                appcast.ToXElement().Save(path);
                var fromFile = Appcast.FromFile(new FileSystem(), path);
                var verifier = new XmlDsigVerifier(Key);
                Assert.True(fromFile.Verify(verifier));

                var tampered = XElement.Load(path);
                tampered.Descendants("enclosure").Single().SetAttributeValue(Rss.url, "https://attacker.example/setup.msi");
                Assert.False(new Appcast(tampered).Verify(verifier));

                Assert.False(fromFile.Verify(new XmlDsigVerifier(RSA.Create())));
                Assert.False(new Appcast(XElement.Parse(Feed)).Verify(verifier));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void InstallerSignatureVerifiesOnlyForTheSignedBytes()
        {
            var installer = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            var enclosure = new Enclosure("https://updates.example/setup.msi", new Version(1, 3, 0), length: installer.Length);
            enclosure.Sign(new XmlDsigSigner(Key), new MemoryStream(installer));

            // The signature travels inside the feed and is read back from it.
            var read = new Enclosure(enclosure.ToXElement());
            Assert.Equal("fileSignature", read.Signature.Attribute("Id").Value);
            Assert.True(read.Verify(new XmlDsigVerifier(Key), new MemoryStream(installer)));

            installer[100] ^= 1;
            Assert.False(read.Verify(new XmlDsigVerifier(Key), new MemoryStream(installer)));
            Assert.False(new Enclosure("https://updates.example/setup.msi", new Version(1, 3, 0)).Verify(new XmlDsigVerifier(Key), new MemoryStream(installer)));
        }

        [Fact]
        public void AppReflectionServiceReadsTheAssemblyFile()
        {
            var service = new AppReflectionService(typeof(AppcastTests).Assembly);

            Assert.Equal("QualeVex.Deployment.Tests", service.AppDetails.AppName);
            Assert.Equal("QualeVex.Deployment.Tests 1.0.0", service.Caption);
            Assert.True(Directory.Exists(service.TempPath));
            Assert.EndsWith(" Z", service.AppDetails.Rfc822DateTime);
        }
    }
}
