// Stand-in for Microsoft Word automation (the host program can't be had here): Application,
// Documents and Document with the calls the callers make. A document is read with the Open XML SDK;
// ExportAsFixedFormat writes its paragraph text (merged altChunk documents included) as a plain PDF; showing a document does nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0, wdExportOptimizeForOnScreen = 1 }
    public enum WdExportRange { wdExportAllDocument = 0, wdExportSelection = 1, wdExportCurrentPage = 2, wdExportFromTo = 3 }
    public enum WdExportItem { wdExportDocumentContent = 0, wdExportDocumentWithMarkup = 7 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1, wdExportCreateWordBookmarks = 2 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdPromptToSaveChanges = -2, wdSaveChanges = -1 }

    public class Application
    {
        public Application() { Documents = new Documents(); }
        public bool Visible { get; set; }
        public Documents Documents { get; private set; }
        public void Quit(object SaveChanges = null) { Documents.Clear(); }
    }

    public class ApplicationClass : Application { }

    public class Documents : List<Document>
    {
        public Document Open(ref object FileName)
        {
            return Open(FileName);
        }

        public Document Open(object FileName, object ReadOnly = null)
        {
            var doc = new Document((string)FileName, ReadOnly is bool b && b, this);
            Add(doc);
            return doc;
        }
    }

    public class Document
    {
        private readonly Documents _owner;

        internal Document(string fullName, bool readOnly, Documents owner)
        {
            if (!File.Exists(fullName))
                throw new FileNotFoundException("Word could not find the file.", fullName);
            FullName = fullName;
            ReadOnly = readOnly;
            _owner = owner;
        }

        public string FullName { get; private set; }
        public bool ReadOnly { get; private set; }

        public void Close(object SaveChanges = null) { _owner.Remove(this); }

        /// <summary>Writes the text of the document's paragraphs as a PDF with one line a paragraph.</summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1)
        {
            if (ExportFormat != WdExportFormat.wdExportFormatPDF)
                throw new NotSupportedException("Only PDF export is provided.");
            List<string> lines;
            using (var doc = WordprocessingDocument.Open(FullName, false))
                lines = Lines(doc);
            File.WriteAllBytes(OutputFileName, PlainPdf.Write(lines));
        }

        /// <summary>The text of the body's paragraphs, with the paragraphs of merged (altChunk) documents in their place.</summary>
        private static List<string> Lines(WordprocessingDocument doc)
        {
            var lines = new List<string>();
            var main = doc.MainDocumentPart;
            foreach (var element in main.Document.Body.Descendants())
            {
                if (element is DocumentFormat.OpenXml.Wordprocessing.Paragraph p)
                    lines.Add(p.InnerText);
                else if (element is DocumentFormat.OpenXml.Wordprocessing.AltChunk chunk)
                    using (var stream = main.GetPartById(chunk.Id).GetStream())
                    using (var inner = WordprocessingDocument.Open(stream, false))
                        lines.AddRange(Lines(inner));
            }
            return lines;
        }
    }

    /// <summary>A PDF of text lines in Helvetica, 50 lines a page.</summary>
    internal static class PlainPdf
    {
        public static byte[] Write(IList<string> lines)
        {
            var pages = new List<IList<string>>();
            for (int i = 0; i < lines.Count || pages.Count == 0; i += 50)
                pages.Add(lines.Skip(i).Take(50).ToList());

            var objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R"));
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            for (int i = 0; i < pages.Count; i++)
            {
                var content = new StringBuilder("BT /F1 11 Tf 14 TL 56 780 Td\n");
                foreach (var line in pages[i])
                    content.Append("(").Append(Escape(line)).Append(") '\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offsets)
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        private static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '(' || c == ')' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 32 || c > 126) sb.Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
