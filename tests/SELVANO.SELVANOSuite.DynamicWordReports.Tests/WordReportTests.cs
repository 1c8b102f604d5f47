using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SELVANO.SELVANOSuite.DynamicWordReports;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.DynamicWordReports.Tests
{
    /// <summary>
    /// Word templates written here with OpenXml, stored in a template folder and run through
    /// DynamicWordReportsContext and WordReport as the QuaveFen handler, service and function run them.
    /// </summary>
    public class WordReportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dwr-" + Guid.NewGuid().ToString("N"));

        public WordReportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>Each paragraph is a list of runs; each run's text becomes one w:t.</summary>
        public static byte[] template(string[][] body, string header = null)
        {
            MemoryStream ms = new MemoryStream();
            using (WordprocessingDocument doc = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                main.Document = new Document(new Body(body.Select(p => new Paragraph(p.Select(r => new Run(new RunProperties(new Bold()), new Text(r) { Space = SpaceProcessingModeValues.Preserve }))))));
                if (header != null)
                {
                    HeaderPart headerPart = main.AddNewPart<HeaderPart>();
                    headerPart.Header = new Header(new Paragraph(new Run(new Text(header))));
                    main.Document.Body.Append(new SectionProperties(new HeaderReference { Type = HeaderFooterValues.Default, Id = main.GetIdOfPart(headerPart) }));
                }
            }
            return ms.ToArray();
        }

        public static List<string> paragraphs(byte[] docx, bool header = false)
        {
            using (WordprocessingDocument doc = WordprocessingDocument.Open(new MemoryStream(docx), false))
            {
                OpenXmlElement root = header ? (OpenXmlElement)doc.MainDocumentPart.HeaderParts.Single().Header : doc.MainDocumentPart.Document.Body;
                return root.Descendants<Paragraph>().Select(p => string.Concat(p.Descendants().Select(e => e is Text ? ((Text)e).Text : e is Break ? "|" : ""))).ToList();
            }
        }

        private DynamicWordReportsContext newContext()
        {
            return new DynamicWordReportsContext(new Dictionary<string, string> { { "dwrtemplatesphysicalpath", folder }, { "sessionid", "0a1b" } });
        }

        [Fact]
        public void ReportFromStoredTemplate()
        {
            File.WriteAllBytes(Path.Combine(folder, "sales.docx"), template(new[]
            {
                new[] { "<#parameter inputname=“region”>" },
                new[] { "<#par inputname=\"units\" datatype=\"integer\">" },
                new[] { "<#var name=\"price\" value==\"2.5\">" },
                new[] { "Region <#region>: ", "<#exp value==\"[units] * ", "[price]\">", " euros" },
                new[] { "<#par inputname=\"note\"><#note> <#expression visible==\"[units] > 5\" value=\"hidden\">end" },
                new[] { "Kept <#unknownname> and a < b" },
            }, "Report for {0} <#region>"));

            using (DynamicWordReportsContext context = newContext())
            using (WordReport report = new WordReport("sales", null, null, new Dictionary<string, object> { { "region", "North" }, { "units", "4" }, { "note", "a\r\nb" } }, context))
            {
                byte[] docx = report.getContentAsByteArray();
                Assert.Equal(new[] { "Region North: 10 euros", "a|b end", "Kept <#unknownname> and a < b" }, paragraphs(docx));
                Assert.Equal(new[] { "Report for {0} North" }, paragraphs(docx, true));
                using (WordprocessingDocument doc = WordprocessingDocument.Open(new MemoryStream(docx), false))
                {
                    Assert.Empty(new DocumentFormat.OpenXml.Validation.OpenXmlValidator().Validate(doc));
                }
                Assert.Equal("sales", report.reportName);
                Assert.Equal("docx", report.wordFileExtension);
                Assert.Equal("attachment", report.contentDispositionType);
            }
        }

        [Fact]
        public void ReportSettingsAndTemplateIdAndCache()
        {
            byte[] data = template(new[] { new[] { "<#reportsettings name=\"Q1 / summary\" contentdispositiontype=\"inline\" dateformat=\"dd.MM.yyyy\">", "<#exp value==\"NewDateTime(2024, 3, 1)\">" } });
            File.WriteAllBytes(Path.Combine(folder, "t42.docx"), data);
            using (DynamicWordReportsContext context = newContext())
            {
                using (WordReport report = new WordReport(null, "t42", null, null, context))
                {
                    Assert.Equal(new[] { "01.03.2024" }, paragraphs(report.getContentAsByteArray()));
                    Assert.Equal("Q1  summary", report.reportName);
                    Assert.Equal("inline", report.contentDispositionType);
                }
                // the second report comes from the context's cache, not from the folder
                File.Delete(Path.Combine(folder, "t42.docx"));
                using (WordReport report = new WordReport(null, "t42", null, null, context))
                {
                    Assert.Equal(new[] { "01.03.2024" }, paragraphs(report.getContentAsByteArray()));
                }
            }
        }

        [Fact]
        public void ErrorsNameTheTagAndTheReport()
        {
            using (DynamicWordReportsContext context = newContext())
            {
                ContextException missing = Assert.Throws<ContextException>(() => new WordReport("r", null, template(new[] { new[] { "<#parameter inputname=\"year\">" } }), null, context));
                Assert.Equal("Report", missing.contextType);
                ContextException tag = Assert.IsType<ContextException>(missing.InnerException);
                Assert.Equal("<#parameter inputname=\"year\">", tag.contextName);
                Assert.Contains("\"year\" is not provided", tag.InnerException.Message);

                ContextException unknown = Assert.Throws<ContextException>(() => new WordReport("r", null, template(new[] { new[] { "<#loop list==\"Array(1)\">" } }), null, context));
                Assert.Contains("Unknown tag \"loop\"", unknown.InnerException.InnerException.Message);

                Exception noTemplate = Assert.Throws<Exception>(() => new WordReport(null, null, null, null, context));
                Assert.Contains("both report name and report template id are missing", noTemplate.Message);
            }
        }
    }
}
