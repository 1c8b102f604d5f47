using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class ReportForm : Form
{
    private IContainer components;
    private Label changesLabel;
    private ListView changesListView;
    private ColumnHeader idColumn;
    private ColumnHeader titleColumn;
    private ColumnHeader lineColumn;
    private ColumnHeader columnColumn;
    private Label detailsLabel;
    private ListView detailsListView;
    private ColumnHeader authorColumn;
    private ColumnHeader dateColumn;
    private ColumnHeader descriptionColumn;
    private ColumnHeader attachmentColumn;
    private Button closeButton;
    private ColumnHeader nameColumn;
    private ColumnHeader valueColumn;
    /// <summary>
    /// Public, and defaults to Idle (0) until it is set.
    /// </summary>
    public StatusCode Status;
    /// <summary>
    /// The changes list is null until it is assigned.
    /// </summary>
    private List<ChangeRecord> changes;

    public ReportForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        idColumn = new ColumnHeader { Text = "Id", Width = 50 };
        titleColumn = new ColumnHeader { Text = "Title", Width = 260 };
        lineColumn = new ColumnHeader { Text = "Line", Width = 60 };
        columnColumn = new ColumnHeader { Text = "Column", Width = 60 };
        authorColumn = new ColumnHeader { Text = "Author", Width = 80 };
        dateColumn = new ColumnHeader { Text = "Date", Width = 80 };
        descriptionColumn = new ColumnHeader { Text = "Description", Width = 160 };
        attachmentColumn = new ColumnHeader { Text = "Attachment", Width = 80 };
        nameColumn = new ColumnHeader { Text = "Name", Width = 80 };
        valueColumn = new ColumnHeader { Text = "Value", Width = 80 };
        changesLabel = new Label { Text = "Changes", Location = new Point(12, 9), AutoSize = true };
        changesListView = new ListView { Location = new Point(12, 28), Size = new Size(560, 150), View = View.Details, FullRowSelect = true };
        changesListView.Columns.AddRange(new ColumnHeader[] { idColumn, titleColumn, lineColumn, columnColumn });
        detailsLabel = new Label { Text = "Details", Location = new Point(12, 186), AutoSize = true };
        detailsListView = new ListView { Location = new Point(12, 205), Size = new Size(560, 150), View = View.Details, FullRowSelect = true };
        detailsListView.Columns.AddRange(new ColumnHeader[] { authorColumn, dateColumn, descriptionColumn, attachmentColumn, nameColumn, valueColumn });
        closeButton = new Button { Text = "Close", Location = new Point(497, 365), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
        Controls.AddRange(new Control[] { changesLabel, changesListView, detailsLabel, detailsListView, closeButton });
        CancelButton = closeButton;
        ClientSize = new Size(584, 400);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Changes";
    }
}
