// Stand-in for Telerik Document Processing (commercial, not to be had here): documents as plain
// paragraphs, XAML and DOCX import/export of those paragraphs on the Open XML SDK, and PDF
// documents kept as their bytes with their page count. Laying out flow documents as PDF is not provided.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Model
{
    public class RadDocument
    {
        public RadDocument()
        {
            Paragraphs = new List<string>();
            CaretPosition = new DocumentPosition();
            StyleRepository = new StyleRepository();
        }

        public List<string> Paragraphs { get; private set; }
        public DocumentPosition CaretPosition { get; private set; }
        public StyleRepository StyleRepository { get; private set; }
    }

    public class DocumentPosition
    {
        public Table CurrentTable { get; set; }
        public Table GetCurrentTable() { return CurrentTable; }
    }

    public static class RadDocumentDefaultStyles
    {
        public const string DefaultDocumentStyleName = "DocumentDefaultStyle";
    }

    /// <summary>Styles by name; a name asked for the first time gets a new style.</summary>
    public class StyleRepository
    {
        private readonly Dictionary<string, StyleDefinition> _styles = new Dictionary<string, StyleDefinition>();

        public StyleDefinition this[string name]
        {
            get
            {
                if (!_styles.TryGetValue(name, out var style))
                    _styles[name] = style = new StyleDefinition { Name = name };
                return style;
            }
        }
    }

    public class StyleDefinition
    {
        public string Name { get; set; }
        public ParagraphProperties ParagraphProperties { get; } = new ParagraphProperties();
        public TableCellProperties TableCellProperties { get; } = new TableCellProperties();
    }

    public class ParagraphProperties
    {
        public bool AutomaticSpacingAfter { get; set; } = true;
        public double SpacingAfter { get; set; }
        public double SpacingBefore { get; set; }
        public double LineSpacing { get; set; } = 1;
    }

    public class TableCellProperties
    {
        public TableCellBorders Borders { get; set; }
    }

    public class Table
    {
        public Table(int rows, int columns) { Rows = rows; Columns = columns; }
        public int Rows { get; private set; }
        public int Columns { get; private set; }
        public TableBorders Borders { get; set; }
        public StyleDefinition Style { get; } = new StyleDefinition();
    }

    public enum BorderStyle { None, Single, Dotted, Dashed, Double }

    public class Border
    {
        public Border(BorderStyle style, Color color) { Style = style; Color = color; }
        public BorderStyle Style { get; private set; }
        public Color Color { get; private set; }
    }

    public class TableBorders
    {
        public TableBorders(Border all) { All = all; }
        public Border All { get; private set; }
    }

    public class TableCellBorders
    {
        public TableCellBorders(Border all) { All = all; }
        public Border All { get; private set; }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Xaml
{
    /// <summary>Paragraphs to and from XAML: a RadDocument of Paragraph elements of Span elements.</summary>
    public class XamlFormatProvider
    {
        private static readonly XNamespace Ns = "http://schemas.telerik.com/2008/xaml/presentation";

        public RadDocument Import(string xaml)
        {
            var document = new RadDocument();
            if (string.IsNullOrEmpty(xaml))
                return document;
            XElement root;
            try { root = XElement.Parse(xaml); }
            catch (System.Xml.XmlException)
            {
                // Text that is no XAML is taken as plain lines.
                document.Paragraphs.AddRange(xaml.Replace("\r", "").Split('\n'));
                return document;
            }
            foreach (var paragraph in root.Descendants().Where(e => e.Name.LocalName == "Paragraph"))
                document.Paragraphs.Add(string.Concat(paragraph.Descendants().Where(e => e.Name.LocalName == "Span")
                    .Select(s => (string)s.Attribute("Text") ?? s.Value)));
            return document;
        }

        public string Export(RadDocument document)
        {
            return new XElement(Ns + "RadDocument", new XElement(Ns + "Section",
                document.Paragraphs.Select(p => new XElement(Ns + "Paragraph", new XElement(Ns + "Span", new XAttribute("Text", p))))))
                .ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>Binds a RadRichTextBox to a XAML string, both ways.</summary>
    public class XamlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty = DependencyProperty.Register(
            "RichTextBox", typeof(RadRichTextBox), typeof(XamlDataProvider), new PropertyMetadata(null, OnRichTextBoxChanged));
        public static readonly DependencyProperty XamlProperty = DependencyProperty.Register(
            "Xaml", typeof(string), typeof(XamlDataProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnXamlChanged));

        private bool _updating;

        public RadRichTextBox RichTextBox
        {
            get => (RadRichTextBox)GetValue(RichTextBoxProperty);
            set => SetValue(RichTextBoxProperty, value);
        }

        public string Xaml
        {
            get => (string)GetValue(XamlProperty);
            set => SetValue(XamlProperty, value);
        }

        private static void OnRichTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var provider = (XamlDataProvider)d;
            if (e.OldValue is RadRichTextBox old) old.TextChanged -= provider.BoxTextChanged;
            if (e.NewValue is RadRichTextBox box) box.TextChanged += provider.BoxTextChanged;
            provider.ShowXaml();
        }

        private static void OnXamlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XamlDataProvider)d).ShowXaml();
        }

        private void ShowXaml()
        {
            if (_updating || RichTextBox == null) return;
            _updating = true;
            RichTextBox.Text = string.Join("\n", new XamlFormatProvider().Import(Xaml).Paragraphs);
            _updating = false;
        }

        private void BoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_updating) return;
            _updating = true;
            Xaml = new XamlFormatProvider().Export(RichTextBox.Document);
            _updating = false;
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    /// <summary>Binds a RadRichTextBox to an HTML string, both ways; the box shows the markup as it is.</summary>
    public class HtmlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty = DependencyProperty.Register(
            "RichTextBox", typeof(RadRichTextBox), typeof(HtmlDataProvider), new PropertyMetadata(null, OnRichTextBoxChanged));
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(
            "Html", typeof(string), typeof(HtmlDataProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHtmlChanged));

        private bool _updating;

        public RadRichTextBox RichTextBox
        {
            get => (RadRichTextBox)GetValue(RichTextBoxProperty);
            set => SetValue(RichTextBoxProperty, value);
        }

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        private static void OnRichTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var provider = (HtmlDataProvider)d;
            if (e.OldValue is RadRichTextBox old) old.TextChanged -= provider.BoxTextChanged;
            if (e.NewValue is RadRichTextBox box) box.TextChanged += provider.BoxTextChanged;
            provider.ShowHtml();
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HtmlDataProvider)d).ShowHtml();
        }

        private void ShowHtml()
        {
            if (_updating || RichTextBox == null) return;
            _updating = true;
            RichTextBox.Text = Html ?? "";
            _updating = false;
        }

        private void BoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_updating) return;
            _updating = true;
            Html = RichTextBox.Text;
            _updating = false;
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.OpenXml.Docx
{
    /// <summary>Writes a RadDocument's paragraphs as a Word document.</summary>
    public class DocxFormatProvider
    {
        public void Export(RadDocument document, Stream output)
        {
            using (var doc = WordprocessingDocument.Create(output, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                main.Document = new W.Document(new W.Body(document.Paragraphs.Select(p =>
                    new W.Paragraph(new W.Run(new W.Text(p) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })))));
                main.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles();
            }
        }
    }
}

namespace Telerik.Windows.Documents.Flow.Model
{
    public class RadFlowDocument
    {
        public List<string> Paragraphs { get; } = new List<string>();
    }
}

namespace Telerik.Windows.Documents.Flow.FormatProviders.Docx
{
    public class DocxFormatProvider
    {
        public Telerik.Windows.Documents.Flow.Model.RadFlowDocument Import(Stream input)
        {
            var flow = new Telerik.Windows.Documents.Flow.Model.RadFlowDocument();
            using (var doc = WordprocessingDocument.Open(input, false))
                flow.Paragraphs.AddRange(doc.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(p => p.InnerText));
            return flow;
        }
    }
}

namespace Telerik.Windows.Documents.Flow.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        public Telerik.Windows.Documents.Fixed.Model.RadFixedDocument ExportToFixedDocument(Telerik.Windows.Documents.Flow.Model.RadFlowDocument document)
        {
            throw new NotSupportedException("The Telerik stand-in does not lay out flow documents as PDF.");
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.Model
{
    /// <summary>A PDF document held as its bytes.</summary>
    public class RadFixedDocument
    {
        public RadFixedDocument() : this(new byte[0]) { }

        internal RadFixedDocument(byte[] bytes)
        {
            Bytes = bytes;
            // One entry a "/Type /Page" object (not "/Pages").
            int count = Regex.Matches(Encoding.ASCII.GetString(bytes), @"/Type\s*/Page(?![a-zA-Z])").Count;
            Pages = Enumerable.Range(1, count).ToList();
        }

        internal byte[] Bytes { get; private set; }
        public IList<int> Pages { get; private set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        public Telerik.Windows.Documents.Fixed.Model.RadFixedDocument Import(Stream input)
        {
            var ms = new MemoryStream();
            input.CopyTo(ms);
            byte[] bytes = ms.ToArray();
            if (bytes.Length < 5 || Encoding.ASCII.GetString(bytes, 0, 5) != "%PDF-")
                throw new InvalidDataException("The stream holds no PDF document.");
            return new Telerik.Windows.Documents.Fixed.Model.RadFixedDocument(bytes);
        }

        public void Export(Telerik.Windows.Documents.Fixed.Model.RadFixedDocument document, Stream output)
        {
            output.Write(document.Bytes, 0, document.Bytes.Length);
        }
    }
}
