using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Validation;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports.Tests
{
    /// <summary>
    /// Reports filled as 018's DynamicPowerPointReportsHttpHandler fills them: the web.config settings
    /// with the session id, a DynamicPowerPointReportsContext reading templates from the folder of
    /// dprtemplatesphysicalpath, and a PowerPointReport of the request's parameters. The SELVANO Web
    /// Services stand-in (stubs/SelvanoWebServices) serves the attribute tag and the loop's query.
    /// </summary>
    public sealed class SelvanoServer : IDisposable
    {
        public readonly ServiceHost Host = SelvanoWebServices.Program.Start(0, null);

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class PowerPointReportTests : IDisposable, IClassFixture<SelvanoServer>
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dpr-" + Guid.NewGuid().ToString("N"));
        private readonly DynamicPowerPointReportsContext context;

        public PowerPointReportTests(SelvanoServer server)
        {
            Directory.CreateDirectory(folder);
            Dictionary<string, string> settings = new Dictionary<string, string>();
            settings["dprtemplatesphysicalpath"] = folder;
            settings["qprwebserviceaddress"] = server.Host.BaseAddresses[0] + "wshttp";
            // the session the stand-in's data lists
            settings["sessionid"] = "test-session-1";
            context = new DynamicPowerPointReportsContext(settings);
        }

        public void Dispose()
        {
            context.Dispose();
            Directory.Delete(folder, true);
        }

        private PowerPointReport fill(string report, Dictionary<string, object> parameters, IList<TestSlide> slides)
        {
            File.WriteAllBytes(Path.Combine(folder, report + ".pptx"), Templates.write(slides));
            return new PowerPointReport(report, null, parameters, context);
        }

        /// <summary>
        /// Opens the result, checks it against the Open XML schemas and gives each slide's paragraph texts.
        /// </summary>
        private static List<string[]> read(byte[] content, Action<PresentationDocument> inspect = null)
        {
            using (PresentationDocument document = PresentationDocument.Open(new MemoryStream(content), false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(document).Select(e => e.Description + " " + e.Path?.XPath));
                inspect?.Invoke(document);
                return document.PresentationPart.Presentation.SlideIdList.Elements<SlideId>()
                    .Select(id => ((SlidePart)document.PresentationPart.GetPartById(id.RelationshipId)).Slide.Descendants<A.Paragraph>()
                        .Select(p => string.Concat(p.Elements().Select(e => e is A.Break ? "\n" : e is A.Run ? ((A.Run)e).Text?.Text : ""))).ToArray())
                    .ToList();
            }
        }

        private static byte[] png(int width, int height)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.SetResolution(96, 96);
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public void ParametersExpressionsLinkAndSlideLoop()
        {
            List<TestSlide> slides = new List<TestSlide>
            {
                new TestSlide
                {
                    notes = new[] { new[] { "<#reportsettings name=\"Q3 sales\">" }, new[] { "<#par inputname=\"region\"><#par inputname=\"units\" datatype=\"integer\">" },
                        new[] { "<#var name=\"total\" value==\"units * 2\">" } },
                    // the tags are split across runs as PowerPoint writes them
                    body = new[] { new[] { "Region: <#reg", "ion> total <#exp val", "ue==\"total + 1\">!" },
                        new[] { "<#link address=\"http://example.com/r?name={region}\" text=\"Open {region}\">" } }
                },
                new TestSlide
                {
                    notes = new[] { new[] { "<#loop list==\"Array('north', 'south', 'east')\" loopparameter=\"item\" filter=\"item != 'south'\">" } },
                    body = new[] { new[] { "<#par inputname=\"item\"><#par inputname=\"loopindex\">Item <#exp value==\"ToUpper(item)\"> number <#exp value==\"loopindex + 1\">" } }
                },
                new TestSlide { notes = new[] { new[] { "<#par inputname=\"region\">" } }, body = new[] { new[] { "End <#region>" } } }
            };
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "region", "North" }, { "units", "42" } };

            using (PowerPointReport report = fill("sales", parameters, slides))
            {
                Assert.Equal("Q3 sales", report.reportName);
                Assert.Equal("pptx", report.fileExtension);
                List<string[]> texts = read(report.getContentAsByteArray(), document =>
                {
                    SlidePart first = document.PresentationPart.SlideParts.First(s => s.Slide.InnerText.StartsWith("Region"));
                    HyperlinkRelationship link = first.HyperlinkRelationships.Single();
                    Assert.Equal("http://example.com/r?name=North", link.Uri.ToString());
                    Assert.Equal(link.Id, first.Slide.Descendants<A.HyperlinkOnClick>().Single().Id.Value);
                    // the notes, which hold the tags, are dropped
                    Assert.All(document.PresentationPart.SlideParts, s => Assert.Null(s.NotesSlidePart));
                });
                Assert.Equal(new[] { "Region: North total 85!", "Open North" }, texts[0]);
                Assert.Equal(new[] { "Item NORTH number 1" }, texts[1]);
                Assert.Equal(new[] { "Item EAST number 2" }, texts[2]);
                Assert.Equal(new[] { "End North" }, texts[3]);
                Assert.Equal(4, texts.Count);
            }
            Assert.True(context.loadedTemplates.ContainsKey("sales"));
        }

        [Fact]
        public void NotesWithTextBesideTheTagsStay()
        {
            List<TestSlide> slides = new List<TestSlide>
            {
                new TestSlide { notes = new[] { new[] { "<#par inputname=\"region\">Talk about <#region> first" } }, body = new[] { new[] { "Sales" } } }
            };
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "region", "North" } };

            using (PowerPointReport report = fill("notes", parameters, slides))
            {
                read(report.getContentAsByteArray(), document =>
                    Assert.Equal("Talk about North first", document.PresentationPart.SlideParts.Single().NotesSlidePart.NotesSlide.InnerText));
            }
        }

        [Fact]
        public void HiddenTagAloneInItsParagraphLeavesNoBlankLine()
        {
            List<TestSlide> slides = new List<TestSlide>
            {
                new TestSlide { body = new[] { new[] { "Sales" }, new[] { "<#exp value==\"1\" visible==\"false\">" }, new[] { "End" } } }
            };

            using (PowerPointReport report = fill("hidden", new Dictionary<string, object>(), slides))
            {
                Assert.Equal(new[] { "Sales", "End" }, read(report.getContentAsByteArray()).Single());
            }
        }

        [Fact]
        public void ImageReplacesASharedPictureInAMacroEnabledTemplate()
        {
            byte[] placeholder = png(10, 10);
            List<TestSlide> slides = new List<TestSlide>
            {
                new TestSlide { notes = new[] { new[] { "<#par inputname=\"logo\">" } }, pictureDescription = "Logo <#image imagedata==\"logo\" maxwidth=\"0.5\">" },
                new TestSlide { pictureDescription = "Unchanged" }
            };
            DataFile template = new DataFile(Templates.write(slides, placeholder, PresentationDocumentType.MacroEnabledPresentation));
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "logo", new DataFile(png(40, 20)) } };

            using (PowerPointReport report = new PowerPointReport("logo.pptm", template, parameters, context))
            {
                Assert.Equal("pptm", report.fileExtension);
                read(report.getContentAsByteArray(), document =>
                {
                    Picture[] pictures = document.PresentationPart.Presentation.SlideIdList.Elements<SlideId>()
                        .Select(id => ((SlidePart)document.PresentationPart.GetPartById(id.RelationshipId)).Slide.Descendants<Picture>().Single()).ToArray();
                    Assert.Equal("Logo ", pictures[0].NonVisualPictureProperties.NonVisualDrawingProperties.Description.Value);
                    // 40 x 20 pixels at 96 dpi are 1.06 x 0.53 cm, limited to 0.5 cm wide
                    A.Extents extents = pictures[0].Descendants<A.Extents>().Single();
                    Assert.Equal(180000L, extents.Cx.Value);
                    Assert.Equal(90000L, extents.Cy.Value);
                    System.Drawing.Size[] sizes = pictures.Select(p =>
                    {
                        SlidePart slidePart = (SlidePart)p.Ancestors<Slide>().Single().SlidePart;
                        using (Stream stream = slidePart.GetPartById(p.BlipFill.Blip.Embed).GetStream())
                        {
                            return System.Drawing.Image.FromStream(stream).Size;
                        }
                    }).ToArray();
                    Assert.Equal(new System.Drawing.Size(40, 20), sizes[0]);
                    Assert.Equal(new System.Drawing.Size(10, 10), sizes[1]);
                });
            }
        }

        [Fact]
        public void AttributesAndALoopOverAQuery()
        {
            List<TestSlide> slides = new List<TestSlide>
            {
                new TestSlide
                {
                    notes = new[] { new[] { "<#loop query=\"[PG.1].subobjects\" criteria=\"typename=\\\"Process\\\"\" sortby=\"name\" attributes=\"name, cost\" loopparameter=\"id\">" } },
                    body = new[] { new[] { "<#par inputname=\"id\"><#par inputname=\"name\"><#par inputname=\"cost\"><#name> costs <#cost>, owner <#att object=\"{id}\" attribute=\"name\" followrelations=\"owner\">" } }
                },
                new TestSlide { body = new[] { new[] { "Steps: <#att object=\"PG.1.12,PG.1.10\" attribute=\"name\">." } } }
            };

            using (PowerPointReport report = fill("processes", null, slides))
            {
                List<string[]> texts = read(report.getContentAsByteArray());
                Assert.Equal(new[] { "Check credit costs 80, owner Finance" }, texts[0]);
                Assert.Equal(new[] { "Receive order costs 120, owner Sales" }, texts[1]);
                Assert.Equal(new[] { "Ship goods costs 200.5, owner Sales" }, texts[2]);
                // values are joined by line breaks, in the order of the names
                Assert.Equal(new[] { "Steps: Receive order\nShip goods." }, texts[3]);
            }
        }

        [Theory]
        [InlineData("<#exp value==\"1 +\">", "Error in processing tag parameter \"value\"")]
        [InlineData("<#par inputname=\"missing\">", "Parameter \"missing\" is not provided to the report")]
        [InlineData("<#loop loopparameter=\"item\">", "Either parameters \"query\" or \"list\" need to be defined")]
        [InlineData("<#exp value=\"unclosed\"", "Tag ended prematurely")]
        public void ErrorsNameTheReportSlideAndTag(string notes, string cause)
        {
            List<TestSlide> slides = new List<TestSlide> { new TestSlide { body = new[] { new[] { "first" } } }, new TestSlide { notes = new[] { new[] { notes } } } };

            ContextException error = Assert.Throws<ContextException>(() => fill("broken", new Dictionary<string, object>(), slides));

            Assert.Equal("Report", error.contextType);
            Assert.Equal("broken ()", error.contextName);
            ContextException slide = Assert.IsType<ContextException>(error.InnerException);
            Assert.Equal("Slide", slide.contextType);
            Assert.StartsWith("number 2", slide.contextName);
            List<string> messages = new List<string>();
            for (Exception e = slide.InnerException; e != null; e = e.InnerException)
            {
                messages.Add(e.Message);
            }
            Assert.Contains(cause, messages);
        }
    }
}
