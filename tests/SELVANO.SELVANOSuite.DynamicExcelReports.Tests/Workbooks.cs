using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;

namespace SELVANO.SELVANOSuite.DynamicExcelReports.Tests
{
    /// <summary>
    /// Writes report templates as a spreadsheet program saves them (shared strings, a stylesheet with the Normal
    /// style, a book view) and reads filled workbooks back.
    /// </summary>
    internal static class Workbooks
    {
        /// <summary>Each sheet is a name and its rows; a row lists texts from column A on, null for no cell.</summary>
        public static void write(string path, params (string name, string[][] rows)[] sheets)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wbPart = doc.AddWorkbookPart();
                wbPart.Workbook = new Workbook(new BookViews(new WorkbookView() { ActiveTab = 0 }), new Sheets());
                WorkbookStylesPart styles = wbPart.AddNewPart<WorkbookStylesPart>();
                styles.Stylesheet = new Stylesheet(
                    new Fonts(new Font()) { Count = 1 },
                    new Fills(new Fill(new PatternFill() { PatternType = PatternValues.None }), new Fill(new PatternFill() { PatternType = PatternValues.Gray125 })) { Count = 2 },
                    new Borders(new Border()) { Count = 1 },
                    new CellStyleFormats(new CellFormat()) { Count = 1 },
                    new CellFormats(new CellFormat() { FormatId = 0 }) { Count = 1 },
                    new CellStyles(new CellStyle() { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
                SharedStringTable strings = new SharedStringTable();
                wbPart.AddNewPart<SharedStringTablePart>().SharedStringTable = strings;
                uint sheetId = 1;
                foreach (var sheet in sheets)
                {
                    WorksheetPart wsPart = wbPart.AddNewPart<WorksheetPart>();
                    SheetData data = new SheetData();
                    for (int r = 0; r < sheet.rows.Length; r++)
                    {
                        Row row = new Row() { RowIndex = (uint)(r + 1) };
                        for (int c = 0; c < sheet.rows[r].Length; c++)
                        {
                            if (sheet.rows[r][c] == null) continue;
                            strings.AppendChild(new SharedStringItem(new Text(sheet.rows[r][c])));
                            row.Append(new Cell() { CellReference = ((char)('A' + c)).ToString() + (r + 1), DataType = CellValues.SharedString, CellValue = new CellValue((strings.ChildElements.Count - 1).ToString()) });
                        }
                        data.Append(row);
                    }
                    wsPart.Worksheet = new Worksheet(data, new PageMargins() { Left = 0.7, Right = 0.7, Top = 0.75, Bottom = 0.75, Header = 0.3, Footer = 0.3 });
                    wbPart.Workbook.Sheets.Append(new Sheet() { Id = wbPart.GetIdOfPart(wsPart), SheetId = sheetId++, Name = sheet.name });
                }
            }
        }

        /// <summary>
        /// Opens a filled workbook, checks it against the Open XML schema and returns each sheet's cells as shown:
        /// texts, numbers, TRUE/FALSE, and "=formula" for formulas.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> read(byte[] content)
        {
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(new MemoryStream(content), false))
            {
                List<ValidationErrorInfo> errors = new OpenXmlValidator().Validate(doc).ToList();
                if (errors.Count > 0)
                    throw new Exception("Invalid workbook: " + string.Join("; ", errors.Select(e => e.Description + " at " + e.Path.XPath)));
                SharedStringItem[] strings = doc.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ToArray();
                foreach (Sheet sheet in doc.WorkbookPart.Workbook.Descendants<Sheet>())
                {
                    Dictionary<string, string> cells = new Dictionary<string, string>();
                    foreach (Cell cell in ((WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Cell>())
                    {
                        string value = cell.CellValue == null ? null : cell.CellValue.Text;
                        if (cell.CellFormula != null) value = "=" + cell.CellFormula.Text;
                        else if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString) value = strings[int.Parse(value)].InnerText;
                        else if (cell.DataType != null && cell.DataType.Value == CellValues.Boolean) value = value == "1" ? "TRUE" : "FALSE";
                        if (value != null) cells[cell.CellReference] = value;
                    }
                    result[sheet.Name] = cells;
                }
            }
            return result;
        }
    }
}
