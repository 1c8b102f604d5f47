// Stand-in for OpenXmlPowerTools (not served on the NuGet feed): a Word document held as bytes, with
// the text search-and-replace and the in-memory editing the callers use, written on the Open XML SDK.
using System;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace OpenXmlPowerTools
{
    public class WmlDocument
    {
        public string FileName { get; set; }
        public byte[] DocumentByteArray { get; private set; }

        public WmlDocument(string fileName)
        {
            FileName = fileName;
            DocumentByteArray = File.ReadAllBytes(fileName);
        }

        public WmlDocument(string fileName, byte[] byteArray)
        {
            FileName = fileName;
            DocumentByteArray = (byte[])byteArray.Clone();
        }

        public void Save()
        {
            File.WriteAllBytes(FileName, DocumentByteArray);
        }

        public void SaveAs(string fileName)
        {
            File.WriteAllBytes(fileName, DocumentByteArray);
        }

        /// <summary>
        /// Replaces every occurrence of search in the text of each paragraph of the body, headers
        /// and footers, also where it runs across several runs. The replacement takes the
        /// formatting of the run the match starts in. A replacement that is a w:drawing element's
        /// markup is put in as that element.
        /// </summary>
        public WmlDocument SearchAndReplace(string search, string replace, bool matchCase)
        {
            if (string.IsNullOrEmpty(search))
                return this;
            using (var mem = new OpenXmlMemoryStreamDocument(this))
            {
                using (WordprocessingDocument doc = mem.GetWordprocessingDocument())
                {
                    var main = doc.MainDocumentPart;
                    var roots = new OpenXmlPartRootElement[] { main.Document }
                        .Concat(main.HeaderParts.Select(h => (OpenXmlPartRootElement)h.Header))
                        .Concat(main.FooterParts.Select(f => (OpenXmlPartRootElement)f.Footer));
                    foreach (var root in roots)
                    {
                        foreach (var para in root.Descendants<Paragraph>().ToList())
                            ReplaceInParagraph(para, search, replace ?? "", matchCase);
                        root.Save();
                    }
                }
                return mem.GetModifiedWmlDocument();
            }
        }

        private static void ReplaceInParagraph(Paragraph para, string search, string replace, bool matchCase)
        {
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            bool drawing = IsDrawing(replace);
            int from = 0;
            while (true)
            {
                var texts = para.Descendants<Text>().ToList();
                var all = new StringBuilder();
                foreach (var t in texts) all.Append(t.Text);
                if (from > all.Length) return;
                int at = all.ToString().IndexOf(search, from, comparison);
                if (at < 0) return;

                // The match starts in the first text element it touches, which takes the
                // replacement; the rest of the match is cut out of the elements after it.
                int pos = 0, left = search.Length;
                Text first = null;
                foreach (var t in texts)
                {
                    int len = t.Text.Length;
                    if (left > 0 && at < pos + len)
                    {
                        int start = Math.Max(0, at - pos);
                        int take = Math.Min(len - start, left);
                        string rest = t.Text.Remove(start, take);
                        left -= take;
                        if (first == null)
                        {
                            first = t;
                            if (drawing)
                                SplitForDrawing(t, rest.Substring(0, start), rest.Substring(start), replace);
                            else
                                SetText(t, rest.Insert(start, replace));
                        }
                        else
                        {
                            SetText(t, rest);
                        }
                    }
                    pos += len;
                    if (left == 0) break;
                }
                from = at + (drawing ? 0 : replace.Length);
            }
        }

        private static void SetText(Text t, string value)
        {
            t.Text = value;
            t.Space = SpaceProcessingModeValues.Preserve;
        }

        private static bool IsDrawing(string replace)
        {
            return replace.StartsWith("<w:drawing", StringComparison.Ordinal);
        }

        /// <summary>
        /// Puts the drawing in its own run after the run that holds t, with the text after the
        /// match in a further run of the same formatting.
        /// </summary>
        private static void SplitForDrawing(Text t, string before, string after, string drawingXml)
        {
            var run = t.Ancestors<Run>().First();
            SetText(t, before);
            var drawingRun = new Run(new Drawing(drawingXml));
            if (run.RunProperties != null)
                drawingRun.PrependChild((RunProperties)run.RunProperties.CloneNode(true));
            run.InsertAfterSelf(drawingRun);
            if (after.Length > 0)
            {
                var afterRun = new Run(new Text(after) { Space = SpaceProcessingModeValues.Preserve });
                if (run.RunProperties != null)
                    afterRun.PrependChild((RunProperties)run.RunProperties.CloneNode(true));
                drawingRun.InsertAfterSelf(afterRun);
            }
        }
    }

    /// <summary>
    /// A WmlDocument copied into an expandable memory stream, to be opened and changed with the
    /// Open XML SDK and read back as a new WmlDocument.
    /// </summary>
    public class OpenXmlMemoryStreamDocument : IDisposable
    {
        private readonly string _fileName;
        private readonly MemoryStream _stream;
        private WordprocessingDocument _document;

        public OpenXmlMemoryStreamDocument(WmlDocument source)
        {
            _fileName = source.FileName;
            _stream = new MemoryStream();
            _stream.Write(source.DocumentByteArray, 0, source.DocumentByteArray.Length);
        }

        public WordprocessingDocument GetWordprocessingDocument()
        {
            if (_document == null)
                _document = WordprocessingDocument.Open(_stream, true);
            return _document;
        }

        public WmlDocument GetModifiedWmlDocument()
        {
            if (_document != null)
            {
                _document.Dispose();
                _document = null;
            }
            return new WmlDocument(_fileName, _stream.ToArray());
        }

        public void Dispose()
        {
            if (_document != null)
                _document.Dispose();
            _stream.Dispose();
        }
    }
}
