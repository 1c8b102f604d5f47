/*
 * Builds an Excel workbook in memory with ClosedXML and saves it as a report for COM callers.
 * DetailReportSaver is the COM-facing class: Open or Open2 creates a Table from the column names,
 * AddLine appends rows, SaveTo or SaveTo2 writes the file, and Close drops the table. Table owns
 * the workbook and its single worksheet and writes the column names as row 1. It keeps a running
 * row count that the save methods use to size the formatting and the final Excel table. Each
 * public method except Close reports a failure through Fire_Error and then rethrows it.
 */
using ClosedXML;
using ClosedXML.Excel;
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;

namespace SPListDb
{
  [ComVisible(false)]
  class Table
  {
    IList<string> Columns { get; set; }
    IList<OBDAVIADetailReportColType> Types { get; set; }
    /// <summary>
    /// Maps each column name to its 1-based worksheet column; SaveTo2 uses it to find the column a
    /// format names.
    /// </summary>
    SortedList<string, int> Indexes { get; set; }
    XLWorkbook Book { get; set; }
    IXLWorksheet Sheet { get; set; }
    /// <summary>
    /// Rows written so far, header included; because rows are numbered from 1, this is also the
    /// last used row number.
    /// </summary>
    int RowCount { get; set; }
    internal int ColumnCount { get { return Columns.Count; } }
    internal Table(string[] columns, OBDAVIADetailReportColType[] types)
    {
      RowCount = 0;
      Columns = new List<string>(columns.Length);
      Indexes = new SortedList<string, int>(columns.Length);
      Book = new XLWorkbook();
      Sheet = Book.Worksheets.Add(1);

      foreach (var column in columns)
      {
        Columns.Add(column);
        // Columns.Count is read after the Add, so for "Id","Name" the values are 1 and 2, matching
        // ClosedXML's 1-based columns; a duplicate name makes SortedList.Add throw.
        Indexes.Add(column, Columns.Count);
      }

      // Types are kept only when there is exactly one per column; otherwise Types stays null and
      // AddRow writes every cell as text. Each type value is cast straight to XLDataType to set
      // the column's data type.
      if (types != null && types.Length == columns.Length)
      {
        Types = new List<OBDAVIADetailReportColType>(types.Length);

        for (int i = 0; i < columns.Length; ++i)
        {
          var type = types[i];
          Types.Add(type);
          Sheet.Column(i + 1).SetDataType((XLDataType)type);
        }
      }

      // The column names become row 1 and are written as text, because RowCount is still 0.
      AddRow(columns);
    }

    internal void AddRow(string[] cellVals)
    {
      bool isHeader = (RowCount == 0);
      // RowCount is incremented before use, so the header lands in row 1 and the next call writes
      // row 2.
      var row = Sheet.Row(++RowCount);
      // The thin light steel blue right border and the top-left alignment cover only as many cells
      // as values are passed.
      var contentStyle = row.Cells(1, cellVals.Length).Style;
      contentStyle.Border.RightBorder = XLBorderStyleValues.Thin;
      contentStyle.Border.RightBorderColor = XLColor.LightSteelBlue;
      contentStyle.Alignment.Vertical = XLAlignmentVerticalValues.Top;
      contentStyle.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
      int i = 0;
      foreach (var cellVal in cellVals)
      {
        var cell = row.Cell(++i);

        // Header cells, and every cell when no types were kept, are written as strings; i is
        // already 1-based here, so Types[i - 1] is this column's type.
        if (isHeader || Types == null || Types[i - 1] != OBDAVIADetailReportColType.Number)
        {
          cell.SetValue(cellVal);
        }
        else
        {
          // Number columns are parsed as int, so "42" is stored as 42 and right-aligned; a value
          // that is not an integer throws, leaving the cells before it in the row already written.
          cell.SetValue(int.Parse(cellVal));
          cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
        }
      }
    }

    internal void SaveTo(string filePath, string sheetName)
    {
      Sheet.Name = sheetName;
      Book.SaveAs(filePath);
    }

    public void SaveTo(string filePath, string sheetName, OBDAVIADetailReportColFmt[] colFormats)
    {
      // A font color is used only if it contains eight hexadecimal digits in a row; the pattern is
      // not anchored, so surrounding characters do not prevent a match.
      var rxColor = new Regex(@"[A-F\d]{8}", RegexOptions.IgnoreCase);
      Func<string, bool> isColorValid = (strColor) => { return !string.IsNullOrEmpty(strColor) && rxColor.IsMatch(strColor); };
      Sheet.Name = sheetName;
      // Widths are fitted to content before any font or wrap change, and before the extra width
      // added for multiline columns.
      Sheet.Columns(1, Columns.Count).AdjustToContents();

      foreach (var colFormat in colFormats)
      {
        // Formats that name no known column are skipped.
        if (Indexes.ContainsKey(colFormat.Name))
        {
          int index = Indexes[colFormat.Name];
          var col = Sheet.Column(index);
          bool isNotValueFiltered = string.IsNullOrEmpty(colFormat.CellValue);
          // Only cells from row 2 down are styled, so the header is left alone; empty cells are
          // skipped, and when CellValue is set only cells whose text equals it exactly are styled.
          Func<IXLCell, bool> predicate = 
            (cell) => { return !string.IsNullOrEmpty(cell.GetValue<string>()) && (isNotValueFiltered || cell.GetValue<string>() == colFormat.CellValue); };
          
          foreach (var cell in col.Cells(2, RowCount).Where(predicate))
          {
            var style = cell.Style;
            style.Font.Bold = colFormat.IsBold;
            style.Font.Italic = colFormat.IsItalic;
            // A font size of zero or less keeps the current size, and an empty font family keeps
            // the current font.
            if (0 < colFormat.FontSize)
              style.Font.FontSize = colFormat.FontSize;
            if (isColorValid(colFormat.FontColor))
              style.Font.FontColor = XLColor.FromHtml(colFormat.FontColor);
            if (!string.IsNullOrEmpty(colFormat.FontFamily))
              style.Font.FontName = colFormat.FontFamily;
          }

          if (colFormat.IsMultiline)
          {
            col.Style.Alignment.WrapText = true;
            // Wrapping applies to the whole column, and the width grows by 6 on top of the fitted
            // width.
            col.Width += 6;
          }
        }
      }

      // All written rows, header included, become an Excel table whose first row is its header
      // row.
      Sheet.Range(1, 1, RowCount, ColumnCount).CreateTable().SetShowHeaderRow();
      Book.SaveAs(filePath);
    }
  }

  [ComVisible(true)]
  [Guid("0CF76CF4-83B1-47E5-A0CB-0988C2FCCF71")]
  [ProgId("SPListDb.DetailReportSaver")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComSourceInterfaces(typeof(_IMMTSharePointEvents))]
  public class DetailReportSaver : OBDAVIAFireEventsImpl, IMMTDetailReport2, IMMTDetailReport
  {
    /// <summary>
    /// Null until Open or Open2 runs, and null again after Close.
    /// </summary>
    [ComVisible(false)]
    Table m_table;

    #region IMMTDetailReport Members

    public void Open(LogLevel logLevel, string[] columnNames)
    {
      // The level is stored first so the log lines below are already filtered by the caller's
      // level.
      m_logLevel = logLevel;
      try
      {
        Fire_WriteLog(LogLevel.Info, "Opening detail report...");
        if (columnNames.Length == 0)
          throw new InvalidDataException("Columns list is empty.");
        // No column types are given, so every cell is written as text.
        m_table = new Table(columnNames, null);
        Fire_WriteLog(LogLevel.Full, "Detail report is opened.");
      }
      catch (Exception e) { Fire_Error(e); throw e; }
    }

    public void Open2(LogLevel logLevel, string[] columnNames, OBDAVIADetailReportColType[] columnTypes)
    {
      m_logLevel = logLevel;
      try
      {
        Fire_WriteLog(LogLevel.Info, "Opening detail report...");
        if (columnNames.Length == 0)
          throw new InvalidDataException("Columns list is empty.");
        m_table = new Table(columnNames, columnTypes);
        Fire_WriteLog(LogLevel.Full, "Detail report is opened.");
      }
      catch (Exception e) { Fire_Error(e); throw e; }
    }

    public void AddLine(string[] cellValues)
    {
      try
      {
        // Logs up to the first two values before any checks, so an empty value list throws
        // IndexOutOfRange, not the count message.
        Fire_WriteLog(LogLevel.Full, "Adding row: '" + cellValues[0] + "'-'" + (cellValues.Length > 1 ? cellValues[1] : "") + "'-...");
        if (m_table == null)
          throw new InvalidDataException("Report columns list is not defined. Call the 'Open' method before add some lines.");
        // Each line must carry exactly one value per column.
        if (m_table.ColumnCount != cellValues.Length)
          throw new InvalidDataException(string.Format("Cell values count is invalid: columns count is {0}, passed cell values count is {1}.", m_table.ColumnCount, cellValues.Length));
        m_table.AddRow(cellValues);
      }
      catch (Exception e) { Fire_Error(e); throw e; }
    }

    public void SaveTo(string reportPath, string sheetName)
    {
      try
      {
        Fire_WriteLog(LogLevel.Full, "Saving detail report to '" + reportPath + "'...");
        m_table.SaveTo(reportPath, sheetName);
        Fire_WriteLog(LogLevel.Info, "Detail report successfully saved.");
      }
      catch (Exception e) { Fire_Error(e); throw e; }
    }

    public void Close()
    {
      // Drops the workbook; Open or Open2 must run again before more lines can be added.
      m_table = null;
      Fire_WriteLog(LogLevel.Info, "Detail report is closed.");
    }

    public void SaveTo2(string reportPath, string sheetName, OBDAVIADetailReportColFmt[] colFormats)
    {
      try
      {
        Fire_WriteLog(LogLevel.Full, "Saving and formating detail report to '" + reportPath + "'...");
        // Unlike SaveTo, this fits column widths, applies the per-column formats and wraps the
        // rows in an Excel table before saving.
        m_table.SaveTo(reportPath, sheetName, colFormats);
        Fire_WriteLog(LogLevel.Info, "Detail report successfully saved.");
      }
      catch (Exception e) { Fire_Error(e); throw e; }
    }

    #endregion
  }
}
