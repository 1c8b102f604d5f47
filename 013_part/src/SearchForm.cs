using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public class SearchForm : Form
{
    /// <summary>
    /// Keys use the default string comparer, which is ordinal and case-sensitive, so "Foo" and
    /// "foo" get separate result lists.
    /// </summary>
    private Dictionary<string, List<SearchForm.SearchResult>> results;
    private IContainer components;
    private TextBox searchTextBox;
    private Label searchLabel;
    private TextBox replaceTextBox;
    private Label replaceLabel;
    private Label scopeLabel;
    private Label directionLabel;
    private TextBox resultTextBox;
    private Label resultLabel;
    private ComboBox scopeComboBox;
    private ComboBox directionComboBox;
    private Button searchButton;

    private class SearchResult
    {
        public int Line;
        public string Text;
    }
}
