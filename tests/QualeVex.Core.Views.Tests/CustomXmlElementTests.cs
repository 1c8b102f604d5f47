using System.Xml.Linq;
using QualeVex.Core.Views.DocPropertiesDialog;
using QualeVex.OpenXml.DocProperties;
using Xunit;

namespace QualeVex.Core.Views.Tests
{
    public class CustomXmlElementTests
    {
        [Fact]
        public void RowReadFromXmlIsWrittenBackWithItsSettings()
        {
            var element = new XElement(DP.dp + "contractNumber",
                new XAttribute(DP.track, "true"), new XAttribute(DP.dataColumnName, "Contract No."),
                new XAttribute(DP.outlineLevel, "2"), new XAttribute(DP.includeInFileName, "true"),
                new XAttribute(DP.scope, "Section"), "  K-17  ");

            var row = new CustomXmlElement(element, null, isBound: false);

            Assert.Equal("contractNumber", row.Tag);
            Assert.True(row.IsTracked);
            Assert.True(row.IsGrouped);
            Assert.True(row.IncludeInFileName);
            Assert.False(row.IsPreserved);
            Assert.Equal("Section", row.Scope);
            Assert.Equal("K-17", row.Value);

            var written = row.ToXElement();
            Assert.Equal(DP.dp + "contractNumber", written.Name);
            Assert.Equal("true", (string)written.Attribute(DP.track));
            Assert.Equal("Contract No.", (string)written.Attribute(DP.dataColumnName));
            Assert.Equal("2", (string)written.Attribute(DP.outlineLevel));
            Assert.Equal("true", (string)written.Attribute(DP.includeInFileName));
            Assert.Equal("false", (string)written.Attribute(DP.preserve));
            Assert.Equal("Section", (string)written.Attribute(DP.scope));
            Assert.Equal("K-17", written.Value);
        }

        [Fact]
        public void MissingSettingsComeFromTheStandardElementOrTheTag()
        {
            var standard = new XElement(DP.dp + "clientName", new XAttribute(DP.track, "true"));
            var fromStandard = new CustomXmlElement(new XElement(DP.dp + "clientName"), standard, isBound: false);
            Assert.True(fromStandard.IsTracked);
            // No column name anywhere: derived from the tag.
            Assert.Equal("ClientName", fromStandard.DataColumnName);
            // Scope falls back to Document, outline level to 1.
            Assert.Equal("1", (string)fromStandard.ToXElement().Attribute(DP.outlineLevel));
            Assert.Equal("Document", (string)fromStandard.ToXElement().Attribute(DP.scope));

            var noStandard = new CustomXmlElement(
                new XElement(DP.dp + "clientName", new XAttribute(DP.track, "maybe"), new XAttribute(DP.dataColumnName, "Client")),
                null, isBound: false);
            Assert.False(noStandard.IsTracked);
            Assert.Equal("Client", noStandard.DataColumnName);
        }

        [Fact]
        public void PreservedAndBoundRowsKeepTheirNames()
        {
            var preserved = new CustomXmlElement(new XElement(DP.dp + "title", new XAttribute(DP.track, "false"),
                new XAttribute(DP.dataColumnName, "Title"), new XAttribute(DP.preserve, "true")), null, isBound: false);
            preserved.Tag = "heading";
            preserved.DataColumnName = "Heading";
            Assert.Equal("title", preserved.Tag);
            Assert.Equal("Title", preserved.DataColumnName);

            var bound = new CustomXmlElement(new XElement(DP.dp + "author", new XAttribute(DP.track, "false"),
                new XAttribute(DP.dataColumnName, "Author")), null, isBound: true);
            bound.Tag = "writer";
            bound.DataColumnName = " Writer ";
            Assert.Equal("author", bound.Tag);
            Assert.Equal("Writer", bound.DataColumnName);

            var added = new CustomXmlElement();
            added.Tag = "  reviewer ";
            added.Tag = " ";
            Assert.Equal("reviewer", added.Tag);
            Assert.Equal("Reviewer", (string)added.ToXElement().Attribute(DP.dataColumnName));
        }
    }
}
