/*
 * Drives the tools view, which holds two document editors, a rich text one and an HTML one. Each
 * has buttons that insert a bordered 2-by-4 table or a typed bullet. When an editor's data
 * provider loads, its paragraph style loses its extra spacing so lines sit tight. Several list
 * boxes scroll their selection into view. A tab control plays a slide-up animation on the Template
 * or Help grid, and SelectedItem records which one was last animated so that animation is not
 * replayed while it stays recorded.
 */
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Controls;
using System;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Printing;

namespace ZALSALIN.DocGen.MVVM.Views;

/// <summary>
/// Interaction logic for Tools.xaml
/// </summary>
public partial class Tools : UserControl
{
    #region Constructor
    public Tools()
    {
        InitializeComponent();

        // 0 matches neither tab code (1 Template, 2 Help), so the first time either tab is seen
        // selected, its animation plays.
        SelectedItem = 0;
    }
    #endregion

    #region Event Detection

    private void AnimateEntry(object sender, RoutedEventArgs e)
    {
        // Plays the entry animation on the root grid; the handler is attached to a routed event in
        // the markup.
        Animations.SlideDown(MyGrid);
    }

    /// <summary>
    /// Tab last animated: 0 none, 1 Template, 2 Help; only the tab handler and the constructor
    /// change it.
    /// </summary>
    public int SelectedItem { get; set; }

    #endregion

    #region Editor - Rich Text Editor
    #region Table
    private void InsertTable_Click(object sender, RoutedEventArgs e)
    {
        // Arguments are 2 rows and 4 columns; the lookup on the next line relies on the caret
        // sitting in the newly inserted table.
        this.richTextEditor.InsertTable(2, 4);

        Table table = this.richTextEditor.Document.CaretPosition.GetCurrentTable();

        // Table-level borders draw the outer frame, and the cell borders set below draw the inner
        // grid lines, both single black.
        table.Borders = new TableBorders(new Telerik.Windows.Documents.Model.Border(Telerik.Windows.Documents.Model.BorderStyle.Single, Colors.Black));

        table.Style.TableCellProperties.Borders = new TableCellBorders(new Telerik.Windows.Documents.Model.Border(Telerik.Windows.Documents.Model.BorderStyle.Single, Colors.Black));
        
        // Re-lays out the editor so the border changes show at once.
        this.richTextEditor.UpdateEditorLayout();
    }
    #endregion

    #region Bullet
    private void InsertBullet_Click(object sender, RoutedEventArgs e)
    {
        var editor = this.richTextEditor.ActiveDocumentEditor;

        // Types U+2022 plus four spaces as plain text rather than applying list formatting; the
        // HTML editor's version adds one space.
        editor.Insert(char.ConvertFromUtf32(0x2022) + "    "); // •
    }
    #endregion

    #region Space Paragraphs
    private void XamlDataProvider_Loaded(object sender, RoutedEventArgs e)
    {
        // Changing the default document style affects every paragraph that uses it, including text
        // typed later.
        var styleDefinition = this.richTextEditor.Document.StyleRepository[RadDocumentDefaultStyles.DefaultDocumentStyleName];

        //Space Settings for Rich Text Box
        styleDefinition.ParagraphProperties.AutomaticSpacingAfter = false;

        styleDefinition.ParagraphProperties.SpacingAfter = 0;

        // A value of 1 gives single line spacing.
        styleDefinition.ParagraphProperties.LineSpacing = 1;

        styleDefinition.ParagraphProperties.SpacingBefore = 0;
    }

    private void HtmlDataProvider_Loaded(object sender, RoutedEventArgs e)
    {
        // The HTML editor's paragraphs are styled through the "NormalWeb" style, so that entry is
        // the one adjusted here.
        var styleDefinition = this.htmlEditor.Document.StyleRepository["NormalWeb"];

        //Space Settings for Rich Text Box
        styleDefinition.ParagraphProperties.AutomaticSpacingAfter = false;

        styleDefinition.ParagraphProperties.SpacingAfter = 0;

        styleDefinition.ParagraphProperties.LineSpacing = 1;

        styleDefinition.ParagraphProperties.SpacingBefore = 0;
    }
    #endregion
    #endregion

    #region Editor - HTML Editor
    #region Table
    private void InsertHtmlTable_Click(object sender, RoutedEventArgs e)
    {
        this.htmlEditor.InsertTable(2, 4);

        Table table = this.htmlEditor.Document.CaretPosition.GetCurrentTable();

        table.Borders = new TableBorders(new Telerik.Windows.Documents.Model.Border(Telerik.Windows.Documents.Model.BorderStyle.Single, Colors.Black));

        table.Style.TableCellProperties.Borders = new TableCellBorders(new Telerik.Windows.Documents.Model.Border(Telerik.Windows.Documents.Model.BorderStyle.Single, Colors.Black));

        this.htmlEditor.UpdateEditorLayout();
    }
    #endregion

    #region Bullet
    private void InsertHtmlBullet_Click(object sender, RoutedEventArgs e)
    {
        var editor = this.htmlEditor.ActiveDocumentEditor;

        editor.Insert(char.ConvertFromUtf32(0x2022) + " "); // •
    }
    #endregion
    #endregion


    #region In Development

    private void sectionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Keeps the new selection visible even when it is set from code rather than clicked.
        sectionListBox.ScrollIntoView(sectionListBox.SelectedItem);
    }

    private void subSectionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        subSectionListBox.ScrollIntoView(subSectionListBox.SelectedItem);
    }

    private void controlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        controlListBox.ScrollIntoView(controlListBox.SelectedItem);
    }

    private void optionListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        optionListBox.ScrollIntoView(optionListBox.SelectedItem);
    }

    private void helpPageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        helpPageListBox.ScrollIntoView(helpPageListBox.SelectedItem);
    }

    #endregion

    private void RadTabControl_PreviewSelectionChanged(object sender, RadSelectionChangedEventArgs e)
    {
        // The two checks are separate ifs, so each tab is tested on every selection change.
        if (TemplateTab.IsSelected && SelectedItem != 1)
        {
            Animations.SlideUp(TemplateGrid);
            // Recording 1 blocks a replay until the Help tab is recorded in its place.
            SelectedItem = 1;
        }

        if (HelpTab.IsSelected && SelectedItem != 2)
        {
            Animations.SlideUp(HelpGrid);
            // Recording 2 lets a later return to the Template tab animate again.
            SelectedItem = 2;
        }
    }
}
