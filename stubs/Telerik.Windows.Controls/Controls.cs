// Stand-in for Telerik UI for WPF (commercial, not to be had here): plain WPF controls under the
// names and members the callers use. The rich-text box edits plain paragraphs; the PDF viewer
// shows the page count of the loaded document, not its pages.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Model;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Documents.FormatProviders.Xaml")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Documents.FormatProviders.Html")]

namespace Telerik.Windows.Controls
{
    /// <summary>A multi-line text box whose lines are the paragraphs of its Document.</summary>
    public class RadRichTextBox : TextBox
    {
        public RadRichTextBox()
        {
            AcceptsReturn = true;
            TextWrapping = TextWrapping.Wrap;
            Document = new RadDocument();
            ActiveDocumentEditor = new RadDocumentEditor(this);
        }

        public RadDocument Document { get; set; }

        public RadDocumentEditor ActiveDocumentEditor { get; private set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            Document.Paragraphs.Clear();
            Document.Paragraphs.AddRange(Text.Replace("\r", "").Split('\n'));
            base.OnTextChanged(e);
        }

        /// <summary>Puts a grid of rows by columns cells, drawn with '|', at the caret.</summary>
        public void InsertTable(int rows, int columns)
        {
            var table = new Table(rows, columns);
            string row = "|" + string.Concat(System.Linq.Enumerable.Repeat("    |", columns));
            string text = "\n" + string.Join("\n", System.Linq.Enumerable.Repeat(row, rows)) + "\n";
            ActiveDocumentEditor.Insert(text);
            Document.CaretPosition.CurrentTable = table;
        }

        public void UpdateEditorLayout()
        {
            InvalidateVisual();
        }
    }

    public class RadDocumentEditor
    {
        private readonly RadRichTextBox _box;

        public RadDocumentEditor(RadRichTextBox box) { _box = box; }

        public void Insert(string text)
        {
            int at = _box.CaretIndex;
            _box.Text = _box.Text.Insert(at, text);
            _box.CaretIndex = at + text.Length;
        }
    }

    /// <summary>Shows how many pages the bound document has.</summary>
    public class RadPdfViewer : ContentControl
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            "Document", typeof(RadFixedDocument), typeof(RadPdfViewer),
            new PropertyMetadata(null, (d, e) => ((RadPdfViewer)d).OnDocumentChanged((RadFixedDocument)e.NewValue)));

        public RadFixedDocument Document
        {
            get => (RadFixedDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        private void OnDocumentChanged(RadFixedDocument document)
        {
            Content = document == null ? "" : "PDF document, " + document.Pages.Count + " page(s)";
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(document));
        }

        public void FitToPage()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
        }
    }

    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    public class RadSelectionChangedEventArgs : RoutedEventArgs
    {
        public RadSelectionChangedEventArgs(System.Collections.IList removedItems, System.Collections.IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public System.Collections.IList RemovedItems { get; private set; }
        public System.Collections.IList AddedItems { get; private set; }
    }

    /// <summary>A tab control that raises PreviewSelectionChanged before it changes tabs.</summary>
    public class RadTabControl : TabControl
    {
        public event RadSelectionChangedEventHandler PreviewSelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            PreviewSelectionChanged?.Invoke(this, new RadSelectionChangedEventArgs(e.RemovedItems, e.AddedItems));
            base.OnSelectionChanged(e);
        }
    }

    public class RadTabItem : TabItem { }
}

namespace Telerik.Windows.Documents.Fixed
{
    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(RadFixedDocument newDocument) { NewDocument = newDocument; }
        public RadFixedDocument NewDocument { get; private set; }
    }
}
