using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

public class ListForm2 : Form
{
    private IContainer components;
    private ListView listView1;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader4;
    private ColumnHeader columnHeader5;
    /// <summary>
    /// items and columnWidths are null until assigned.
    /// </summary>
    private List<ListItem> items;
    /// <summary>
    /// columnWidths holds plain ints, one per entry assigned.
    /// </summary>
    private int[] columnWidths;
}
