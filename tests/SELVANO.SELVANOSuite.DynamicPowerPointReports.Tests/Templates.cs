using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports.Tests
{
    /// <summary>
    /// A slide of a test template: paragraphs of runs in one text box, paragraphs in the notes, and
    /// optionally a picture whose alternative text is given.
    /// </summary>
    public class TestSlide
    {
        public string[][] body = { new string[0] };
        public string[][] notes;
        public string pictureDescription;
    }

    /// <summary>
    /// Writes small presentations with the Open XML SDK: one master, layout and theme, a notes
    /// master, and the slides; pictures on all slides share one PNG image part.
    /// </summary>
    public static class Templates
    {
        const string NS = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        const string TREE = "<p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";
        const string CLRMAP = "<p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>";

        static void feed(OpenXmlPart part, string xml)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                part.FeedData(stream);
            }
        }

        static string textBody(string tag, string[][] paragraphs)
        {
            return "<" + tag + "><a:bodyPr/>" + string.Concat(paragraphs.Select(p => "<a:p>" + string.Concat(p.Select(r =>
                "<a:r><a:rPr lang=\"en-US\"/><a:t xml:space=\"preserve\">" + SecurityElement.Escape(r) + "</a:t></a:r>")) + "</a:p>")) + "</" + tag + ">";
        }

        static string shape(int id, string[][] paragraphs)
        {
            return "<p:sp><p:nvSpPr><p:cNvPr id=\"" + id + "\" name=\"Text " + id + "\"/><p:cNvSpPr/><p:nvPr/></p:nvSpPr><p:spPr/>" + textBody("p:txBody", paragraphs) + "</p:sp>";
        }

        static string theme()
        {
            string colors = string.Concat(new[] { "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" }
                .Select(c => "<a:" + c + "><a:srgbClr val=\"" + (c == "lt1" ? "FFFFFF" : "1F4E79") + "\"/></a:" + c + ">"));
            string font = "<a:latin typeface=\"Arial\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/>";
            string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
            string three = string.Concat(Enumerable.Repeat(fill, 3));
            return "<a:theme " + NS + " name=\"Test\"><a:themeElements><a:clrScheme name=\"Test\">" + colors + "</a:clrScheme><a:fontScheme name=\"Test\"><a:majorFont>" + font
                + "</a:majorFont><a:minorFont>" + font + "</a:minorFont></a:fontScheme><a:fmtScheme name=\"Test\"><a:fillStyleLst>" + three + "</a:fillStyleLst><a:lnStyleLst>"
                + string.Concat(Enumerable.Repeat("<a:ln>" + fill + "</a:ln>", 3)) + "</a:lnStyleLst><a:effectStyleLst>"
                + string.Concat(Enumerable.Repeat("<a:effectStyle><a:effectLst/></a:effectStyle>", 3)) + "</a:effectStyleLst><a:bgFillStyleLst>" + three
                + "</a:bgFillStyleLst></a:fmtScheme></a:themeElements></a:theme>";
        }

        /// <summary>
        /// The presentation as bytes; image holds the PNG that pictures show.
        /// </summary>
        public static byte[] write(IList<TestSlide> slides, byte[] image = null, PresentationDocumentType type = PresentationDocumentType.Presentation)
        {
            MemoryStream stream = new MemoryStream();
            using (PresentationDocument document = PresentationDocument.Create(stream, type))
            {
                PresentationPart presentation = document.AddPresentationPart();
                ThemePart themePart = presentation.AddNewPart<ThemePart>("rIdT");
                feed(themePart, theme());
                SlideMasterPart master = presentation.AddNewPart<SlideMasterPart>("rIdM");
                SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>("rIdL");
                feed(layout, "<p:sldLayout " + NS + "><p:cSld><p:spTree>" + TREE + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sldLayout>");
                layout.AddPart(master);
                master.AddPart(themePart);
                feed(master, "<p:sldMaster " + NS + "><p:cSld><p:spTree>" + TREE + "</p:spTree></p:cSld>" + CLRMAP
                    + "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rIdL\"/></p:sldLayoutIdLst></p:sldMaster>");
                NotesMasterPart notesMaster = presentation.AddNewPart<NotesMasterPart>("rIdN");
                notesMaster.AddPart(themePart);
                feed(notesMaster, "<p:notesMaster " + NS + "><p:cSld><p:spTree>" + TREE + "</p:spTree></p:cSld>" + CLRMAP + "</p:notesMaster>");

                ImagePart imagePart = null;
                StringBuilder slideIds = new StringBuilder();
                for (int i = 0; i < slides.Count; i++)
                {
                    TestSlide slide = slides[i];
                    SlidePart slidePart = presentation.AddNewPart<SlidePart>("rIdS" + i);
                    slidePart.AddPart(layout);
                    string picture = "";
                    if (slide.pictureDescription != null)
                    {
                        if (imagePart == null)
                        {
                            imagePart = slidePart.AddImagePart(ImagePartType.Png, "rIdImg");
                            using (MemoryStream imageStream = new MemoryStream(image))
                            {
                                imagePart.FeedData(imageStream);
                            }
                        }
                        else
                        {
                            slidePart.AddPart(imagePart, "rIdImg");
                        }
                        picture = "<p:pic><p:nvPicPr><p:cNvPr id=\"3\" name=\"Picture\" descr=\"" + SecurityElement.Escape(slide.pictureDescription) + "\"/><p:cNvPicPr/><p:nvPr/></p:nvPicPr>"
                            + "<p:blipFill><a:blip r:embed=\"rIdImg\"/><a:stretch><a:fillRect/></a:stretch></p:blipFill><p:spPr><a:xfrm><a:off x=\"1000\" y=\"1000\"/><a:ext cx=\"360000\" cy=\"360000\"/></a:xfrm>"
                            + "<a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr></p:pic>";
                    }
                    feed(slidePart, "<p:sld " + NS + "><p:cSld><p:spTree>" + TREE + shape(2, slide.body) + picture + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
                    if (slide.notes != null)
                    {
                        NotesSlidePart notes = slidePart.AddNewPart<NotesSlidePart>();
                        notes.AddPart(notesMaster);
                        notes.AddPart(slidePart);
                        feed(notes, "<p:notes " + NS + "><p:cSld><p:spTree>" + TREE + shape(2, slide.notes) + "</p:spTree></p:cSld></p:notes>");
                    }
                    slideIds.Append("<p:sldId id=\"" + (256 + i) + "\" r:id=\"rIdS" + i + "\"/>");
                }
                feed(presentation, "<p:presentation " + NS + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rIdM\"/></p:sldMasterIdLst>"
                    + "<p:notesMasterIdLst><p:notesMasterId r:id=\"rIdN\"/></p:notesMasterIdLst><p:sldIdLst>" + slideIds + "</p:sldIdLst>"
                    + "<p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
            }
            return stream.ToArray();
        }
    }
}
