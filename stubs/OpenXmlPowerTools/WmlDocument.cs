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
        /// formatting of the run the match starts in.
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
                from = at + replace.Length;
            }
        }

        private static void SetText(Text t, string value)
        {
            t.Text = value;
            t.Space = SpaceProcessingModeValues.Preserve;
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
