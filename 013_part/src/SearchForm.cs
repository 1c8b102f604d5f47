using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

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

    public SearchForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        searchLabel = new Label { Text = "Find:", Location = new Point(12, 15), AutoSize = true };
        searchTextBox = new TextBox { Location = new Point(90, 12), Size = new Size(200, 20) };
        replaceLabel = new Label { Text = "Replace:", Location = new Point(12, 41), AutoSize = true };
        replaceTextBox = new TextBox { Location = new Point(90, 38), Size = new Size(200, 20) };
        scopeLabel = new Label { Text = "Scope:", Location = new Point(12, 67), AutoSize = true };
        scopeComboBox = new ComboBox { Location = new Point(90, 64), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        directionLabel = new Label { Text = "Direction:", Location = new Point(12, 93), AutoSize = true };
        directionComboBox = new ComboBox { Location = new Point(90, 90), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDownList };
        searchButton = new Button { Text = "Find", Location = new Point(296, 10), Size = new Size(75, 23) };
        resultLabel = new Label { Text = "Results:", Location = new Point(12, 119), AutoSize = true };
        resultTextBox = new TextBox { Location = new Point(12, 138), Size = new Size(359, 100), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        Controls.AddRange(new Control[] { searchLabel, searchTextBox, replaceLabel, replaceTextBox, scopeLabel, scopeComboBox, directionLabel, directionComboBox, searchButton, resultLabel, resultTextBox });
        AcceptButton = searchButton;
        ClientSize = new Size(383, 250);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Find";
    }
}
