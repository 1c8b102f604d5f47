/*
 * Builds a list window in InitializeComponent, called from the constructor: a ListView in details
 * view with full-row selection shows five headed columns. Because it is docked to fill the form
 * and the border stays sizable, the list keeps filling the client area when the window is resized.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

public class ListForm : Form
{
    private IContainer components;
    private ListView listView1;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader4;
    private ColumnHeader columnHeader5;
    private List<ListItem> items;
    private int[] columnWidths;

    public ListForm()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        columnHeader1 = new ColumnHeader { Text = "No.", Width = 50 };
        columnHeader2 = new ColumnHeader { Text = "Name", Width = 200 };
        columnHeader3 = new ColumnHeader { Text = "Count", Width = 80 };
        columnHeader4 = new ColumnHeader { Text = "Score", Width = 80 };
        columnHeader5 = new ColumnHeader { Text = "Remark", Width = 150 };
        listView1 = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3, columnHeader4, columnHeader5 });
        Controls.Add(listView1);
        ClientSize = new Size(584, 361);
        StartPosition = FormStartPosition.CenterParent;
        Text = "List";
    }
}
