using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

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
}
