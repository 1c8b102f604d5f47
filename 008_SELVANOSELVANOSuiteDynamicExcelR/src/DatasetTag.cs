namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using ExpressionLanguage;
    using OpenXmlPowerTools;
    using SELVANO.SELVANOSuite.WebServicesExtensions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Expands a dataset into the sheet, either by stamping template sheets per row (below the tag
    /// cell) or, in mass mode, by writing the whole table into a new sheet that takes this sheet's
    /// name and position.
    /// </summary>
    public class DatasetTag : TagBase
    {
        public DatasetTag(WorkSheet worksheet, DynamicExcelReportsContext context) : base(worksheet, context)
        {
            // The constructor arrays are matched by index: each entry in
            // optionalParametersDefaultValues is the default for the optionalParameters entry at
            // the same position.
            mandatoryParameters = new string[0];
            mandatoryNonEmptyParameters = new string[] { "data", "rowsheet" };
            optionalParameters = new string[] { "headersheet", "massmode", VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { null, "false", "true" };
        }
        public override void processTag()
        {
            try
            {
                object paramData = getParameterAsObject("data");
                string headerSheet = getParameterAsString("headersheet");
                string rowSheet = getParameterAsString("rowsheet");
                bool mass = getParameterAsBoolean("massmode");

                // Only a DataSet can be expanded; anything else, including null, fails here and is
                // wrapped as a tag error below.
                if (!(paramData is DataSet))
                {
                    throw new Exception("Provided data is not dataset in dataset tag");
                }
                DataSet data = (DataSet)paramData;

                if (!mass)
                {
                    // The header sheet is optional, but if one is named it must exist in this
                    // workbook, because it is loaded by name from the report template.
                    if (!String.IsNullOrEmpty(headerSheet) && worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == headerSheet).Count() == 0)
                    {
                        throw new System.Exception("Header worksheet \"" + headerSheet + "\" was not found.");
                    }
                    if (rowSheet == null || worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == rowSheet).Count() == 0)
                    {
                        throw new System.Exception("Row worksheet \"" + rowSheet + "\" was not found.");
                    }

                    // Include subworksheets in cleaning
                    if (!String.IsNullOrEmpty(headerSheet))
                    {
                        // Template sheets are added to subWorksheets, so they count among the
                        // sub-worksheets of the output rather than being left as ordinary report
                        // pages.
                        worksheet.excelWorkbook.subWorksheets.Add(headerSheet);
                    }
                    worksheet.excelWorkbook.subWorksheets.Add(rowSheet);

                    uint copyRowNumber = rowNumber;
                    uint copyColumnNumber = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference);

                    // The first insertion starts one row below the tag so the tag row itself is
                    // overwritten; after that, the offset drops to 0 and each block goes straight
                    // after the previous one.
                    uint rowOffset = 1;

                    Dictionary<String, object> arguments = new Dictionary<string, object>();

                    if (!String.IsNullOrEmpty(headerSheet))
                    {
                        // Add columns headers
                        for (int column = 0; column < data.columnsCount(); column++)
                        {
                            // Headers are exposed to the header template as columnheader_1,
                            // columnheader_2, and so on (1-based), so a three-column dataset gives
                            // columnheader_1 to columnheader_3.
                            arguments["columnheader_" + (column + 1)] = data.getColumnName(column);
                        }

                        ExcelWorkbook reportInstance = new ExcelWorkbook(worksheet.excelWorkbook.reportPath, null, arguments, context, headerSheet);
                        WorkSheet insertedHeaderSheet = reportInstance.getWorksheet(headerSheet);

                        // Shift everything below down to make room: with the offset at 1 and a
                        // 3-row header sheet, rows from the tag row + 1 onward move by 2, since
                        // the tag row is reused.
                        worksheet.moveRangeInWorksheet(copyRowNumber + rowOffset, copyColumnNumber, worksheet.getLastRowNumber(), copyColumnNumber + worksheet.getLastColumnNumber(), (int)(insertedHeaderSheet.getLastRowNumber() - rowOffset), 0);
                        uint insertedHeaderSheetRows = worksheet.copyWorksheetContentsBetweenWorkbooks(copyRowNumber, copyColumnNumber, insertedHeaderSheet);

                        // The temporary workbook is disposed only after its contents are copied
                        // into this sheet.
                        reportInstance.Dispose();

                        rowOffset = 0;
                        // Later blocks start right under the rows that were actually copied, not
                        // under the template's last row number.
                        copyRowNumber = copyRowNumber + insertedHeaderSheetRows;

                    }

                    int loopIndex = 0;
                    for (int row = 0; row < data.rowsCount(); row++)
                    {
                        // loopindex counts emitted rows from 0 and goes both to this tag's
                        // expression arguments and to the per-row template.
                        expressionArguments["loopindex"] = loopIndex;
                        arguments["loopindex"] = loopIndex;

                        for (int column = 0; column < data.columnsCount(); column++)
                        {
                            // Each cell is reachable by its column name and by its 1-based
                            // position; the same arguments dictionary is reused across rows, so
                            // each row overwrites these keys.
                            arguments[data.getColumnName(column)] = data.getCell(column, row);
                        }

                        for (int column = 0; column < data.columnsCount(); column++)
                        {
                            arguments["column_" + (column + 1)] = data.getCell(column, row);
                        }

                        ExcelWorkbook reportRowInstance = new ExcelWorkbook(worksheet.excelWorkbook.reportPath, null, arguments, context, rowSheet);
                        WorkSheet insertedRowSheet = reportRowInstance.getWorksheet(rowSheet);

                        // Steps must stay in this order: make room, clear the target row (the tag
                        // row on the first pass), then copy the rendered row template in.
                        worksheet.moveRangeInWorksheet(copyRowNumber + rowOffset, copyColumnNumber, worksheet.getLastRowNumber(), copyColumnNumber + worksheet.getLastColumnNumber(), (int)(insertedRowSheet.getLastRowNumber() - rowOffset), 0);

                        worksheet.clearRange(copyRowNumber, copyColumnNumber, copyRowNumber, copyColumnNumber + worksheet.getLastColumnNumber());
                        uint insertedArgsSheetRows = worksheet.copyWorksheetContentsBetweenWorkbooks(copyRowNumber, copyColumnNumber, insertedRowSheet);

                        reportRowInstance.Dispose();

                        rowOffset = 0;
                        copyRowNumber = copyRowNumber + insertedArgsSheetRows;
                        loopIndex++;
                    }


                }
                else
                {
                    // Create a new worksheet part

                    WorksheetPart newWorksheetPart = worksheet.excelWorkbook.document.WorkbookPart.AddNewPart<WorksheetPart>();
                    // Mass mode: the new part is saved empty first so it has content before it is
                    // given a relationship id and linked into the sheet list.
                    newWorksheetPart.Worksheet = new Worksheet(new SheetData());
                    newWorksheetPart.Worksheet.Save();

                    Sheets theSheets = worksheet.excelWorkbook.document.WorkbookPart.Workbook.GetFirstChild<Sheets>();
                    string relationshipId = worksheet.excelWorkbook.document.WorkbookPart.GetIdOfPart(newWorksheetPart);

                    // Get a unique ID for the new sheet.
                    uint sheetId = 1;
                    // Sheet ids must be unique in the workbook; taking max + 1 avoids gaps or
                    // reuse that a simple count could produce.
                    if (theSheets.Elements<Sheet>().Count() > 0)
                    {
                        sheetId = theSheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
                    }

                    Sheet replacingSheet = worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == worksheet.worksheetName).FirstOrDefault();

                    Sheet newsheet = new Sheet()
                    {
                        Id = relationshipId,
                        SheetId = sheetId,
                        Name = worksheet.worksheetName
                    };

                    // The old sheet gets a random unused name so the new sheet can take its
                    // original name; the loop retries until no existing sheet has that name.
                    Random generator = new Random();
                    string newRandomName = null;

                    do
                    {
                        newRandomName = "Worksheet" + generator.Next();
                    }
                    while (worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == newRandomName).Count() > 0);

                    // The workbook's name-keyed map must follow the rename, or lookups by either
                    // name would find the wrong sheet.
                    worksheet.excelWorkbook.worksheets.Remove(worksheet.worksheetName);
                    worksheet.excelWorkbook.worksheets.Add(newRandomName, worksheet);

                    worksheet.worksheetName = newRandomName;
                    replacingSheet.Name = newRandomName;

                    // Inserting before the renamed sheet puts the data sheet at the position the
                    // template sheet had in the tab order.
                    theSheets.InsertBefore(newsheet, replacingSheet);

                    // Row 1 holds column names as shared strings; data rows start at row 2, so
                    // data row 0 goes to A2, B2 and so on.
                    Row newHeaderRow = new Row() { RowIndex = 1 };
                    newWorksheetPart.Worksheet.Elements<SheetData>().First().Append(newHeaderRow);

                    for (uint column = 0; column < data.columnsCount(); column++)
                    {
                        string headerContents = data.getColumnName((int)column);
                        string columnId = WorksheetAccessor.GetColumnId((int)column + 1);
                        Cell newCell = new Cell() { CellReference = columnId + 1 };
                        newCell.CellValue = new CellValue(Convert.ToString(worksheet.excelWorkbook.insertSharedStringItem(headerContents)));
                        newCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                        newHeaderRow.Append(newCell);
                    }

                    for (uint row = 0; row < data.rowsCount(); row++)
                    {
                        Row newRow = new Row() { RowIndex = row + 2 };
                        newWorksheetPart.Worksheet.Elements<SheetData>().First().Append(newRow);

                        for (uint column = 0; column < data.columnsCount(); column++)
                        {
                            string columnId = WorksheetAccessor.GetColumnId((int)column + 1);
                            object cellContents = data.getCell((int)column, (int)row);

                            Cell newCell = new Cell() { CellReference = columnId + (row + 2) };
                            // Null and empty strings produce a cell with no value and no type, so
                            // the cell is blank rather than holding an empty shared string.
                            if (cellContents == null || (cellContents is string && (string)cellContents == ""))
                            {
                                newCell.CellValue = null;
                                newCell.DataType = null;
                            }
                            else if (cellContents is DateTime)
                            {
                                // Dates become spreadsheet serial numbers counted from 1899-12-30;
                                // for example, 1900-01-01 gives 2. A decimal comma is replaced so
                                // the stored value uses a point.
                                DateTime startDate = new DateTime(1899, 12, 30);
                                double doubleValue = new TimeSpan(((DateTime)cellContents).Ticks - startDate.Ticks).TotalDays;
                                newCell.DataType = null;
                                newCell.CellValue = new CellValue(Convert.ToString(doubleValue).Replace(",", "."));
                            }
                            else if (cellContents is bool)
                            {
                                // Spreadsheet booleans are stored as "1" or "0" with the Boolean
                                // type.
                                newCell.DataType = new EnumValue<CellValues>(CellValues.Boolean);
                                newCell.CellValue = new CellValue((bool)cellContents ? "1" : "0");
                            }
                            else if (cellContents is int || cellContents is short || cellContents is float || cellContents is long || cellContents is decimal || cellContents is double || cellContents is byte || cellContents is sbyte || cellContents is ushort || cellContents is uint || cellContents is ulong)
                            {
                                newCell.DataType = null;
                                // Numbers are written with the invariant culture so the decimal
                                // separator is always a point; a null DataType means a numeric
                                // cell.
                                newCell.CellValue = new CellValue(Convert.ToString(cellContents, CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // Every other value is cast to string, so this branch only handles
                                // string contents.
                                int index = worksheet.excelWorkbook.insertSharedStringItem((string)cellContents);
                                newCell.CellValue = new CellValue(Convert.ToString(index));
                                newCell.DataType = new DocumentFormat.OpenXml.EnumValue<DocumentFormat.OpenXml.Spreadsheet.CellValues>(DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString);
                            }
                            newRow.Append(newCell);
                        }
                    }

                    // Clear the original tag contents
                    setContents("", false);

                    // This is now the renamed original template sheet, which is recorded as a
                    // sub-worksheet.
                    worksheet.excelWorkbook.subWorksheets.Add(worksheet.worksheetName);
                }

            }
            catch (Exception exc)
            {
                // Any failure is rethrown with the tag text, so the report error shows which tag
                // caused it.
                throw new ContextException(null, "Tag", tagContents, exc);
            }
        }

        /// <summary>
        /// When hidden, the tag's row is removed by moving everything below it up by one row;
        /// referenced template sheets are still registered as sub-worksheets.
        /// </summary>
        public override void setInvisible()
        {
            string headerSheet = getParameterAsString("headersheet");
            string rowSheet = getParameterAsString("rowsheet");
            if (!String.IsNullOrEmpty(headerSheet) && worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == headerSheet).Count() > 0)
            {
                worksheet.excelWorkbook.subWorksheets.Add(headerSheet);
            }

            if (rowSheet != null || worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == rowSheet).Count() > 0)
            {
                worksheet.excelWorkbook.subWorksheets.Add(rowSheet);
            }

            uint copyRowNumber = rowNumber;
            uint copyColumnNumber = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference);
            worksheet.moveRangeInWorksheet(copyRowNumber + 1, copyColumnNumber, worksheet.getLastRowNumber() + 1, copyColumnNumber + worksheet.getLastColumnNumber(), -1, 0);
        }
    }
}
