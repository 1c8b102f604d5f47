using System;
using System.Linq;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OpenXmlPowerTools;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    public class WorkSheet
    {
        private DynamicExcelReportsContext context;

        public Worksheet worksheet;
        public ExcelWorkbook excelWorkbook;
        public Dictionary<string, object> sheetInputParameters;
        public string worksheetName;
        public Dictionary<string, object> sheetParametersAndVariables = new Dictionary<string, object>();
        public List<Comment> commentsToRemove = new List<Comment>();

        public WorkSheet(string worksheetPartId, Dictionary<string, object> sheetInputParameters, ExcelWorkbook workbook, DynamicExcelReportsContext context)
        {
            worksheet = ((WorksheetPart)workbook.document.WorkbookPart.GetPartById(worksheetPartId)).Worksheet;
            if (worksheet == null)
            {
                throw new Exception("Worksheet element was not found in sheet \"" + worksheetName + "\"");
            }

            this.context = context;

            excelWorkbook = workbook;

            this.sheetInputParameters = sheetInputParameters;

            Sheet sheet = workbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => s.Id == worksheetPartId).FirstOrDefault();
            if (sheet == null)
            {
                throw new Exception("Sheet element was not found with worksheet part id \"" + worksheetPartId + "\"");
            }
            worksheetName = sheet.Name;
        }

        public void processWorksheet()
        {
            // Delete spans (they do not need to be contained in the excel file)
            //
            if (worksheet.Elements<SheetData>().Count() == 0) // For cases when worksheet is totally empty
            {
                SheetData sheetData = new SheetData();
                worksheet.Append(sheetData);
            }
            foreach (Row row in worksheet.Elements<SheetData>().First().Elements<Row>())
            {
                // Spans and the dimension describe the old extents. Tags change rows and cells, so
                // these values are dropped rather than left stale.
                row.Spans = null;
            }
            if (worksheet.Elements<Dimension>().Count() > 0)
            {
                worksheet.Elements<Dimension>().First().Remove();
            }
            worksheet.SheetDimension = null;

            // Go through all tag types in order:
            // - First all tags that are related to cells of the worksheet
            // - Then all tags that are related to comments of the worksheet
            // - Then optimize conditional formattings (must be done as the last tag types: modifies other tags)
            //
            try
            {
                foreach (string tagType in TagBase.WORKSHEET_TAG_TYPES)
                {
                    processWorksheet(tagType);
                }

                // Comment tags are processed after all cell tags, and only when the sheet has a
                // comments part.
                if (worksheet.WorksheetPart.WorksheetCommentsPart != null && worksheet.WorksheetPart.WorksheetCommentsPart.Comments != null)
                {
                    foreach (string tagType in TagBase.COMMENT_TAG_TYPES)
                    {
                        processComments(tagType);
                    }
                }

                // Finally save all changes with optimized conditional formattings
                // 
                optimizeConditionalFormattings();
                // Saving happens only after all tag types and the merge are done, so a failure in
                // any tag leaves the part unsaved.
                worksheet.Save();
                if (worksheet.WorksheetPart.WorksheetCommentsPart != null && worksheet.WorksheetPart.WorksheetCommentsPart.Comments != null)
                {
                    worksheet.WorksheetPart.WorksheetCommentsPart.Comments.Save();
                }
            }
            catch (Exception exception)
            {
                // The error is wrapped with the sheet name and its input parameters, so a failure
                // can be traced to a particular sheet call.
                throw new ContextException(null, "Worksheet", this.worksheetName + " (" + getWorksheetParameters() + ")", exception);
            }
        }

        private void processWorksheet(string tagType)
        {
            // Both bounds are recomputed on every iteration, so rows and cells that a tag adds or
            // removes change how far the scan goes.
            for (uint rowNumber = 1; rowNumber <= getLastRowNumber(); rowNumber++)
            {
                // The last column is taken from the last child of the row, so it is correct only
                // while the cells of a row are kept in column order.
                for (uint columnNumber = 1; columnNumber <= getLastColumnNumber(rowNumber); columnNumber++)
                {
                    Cell cell = findCell(rowNumber, columnNumber);
                    if (cell == null)
                    {
                        continue;
                    }

                    string val = "";
                    // Cells without a data type, and numbers, dates, errors and booleans, cannot
                    // contain tag text, so they are skipped.
                    string s = (cell.DataType == null ? null : cell.DataType.Value.ToString());
                    switch (s)
                    {
                        case null:
                        case "Number":
                        case "Date":
                        case "Error":
                        case "Boolean":
                            continue;

                        case "InlineString":
                            throw new Exception("Cell type \"Inline string\" found, which is not yet supported");

                        case "SharedString":
                            string text = (cell.CellValue == null ? "" : cell.CellValue.Text);
                            if (!String.IsNullOrEmpty(text))
                            {
                                // Note: according to Excel specification sharedStringItem element "should" be at index "text" which typically means that we don't need to iterate elements
                                // but can just retrieve the one at index "text". However other OpenXML implementations are free to place the items in any order.
                                int stringItemIndex;
                                if (!int.TryParse(text, out stringItemIndex))
                                {
                                    throw new Exception("Value \"" + text + "\" is not valid shared string index.");
                                }
                                // Checked before ElementAt, so that an out-of-range index gives a
                                // clear message.
                                if (excelWorkbook.sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count() <= stringItemIndex)
                                {
                                    throw new Exception("Shared string item with index " + stringItemIndex + " was not found.");
                                }
                                foreach (Text sharedText in excelWorkbook.sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(stringItemIndex).Descendants<Text>())
                                {
                                    val += sharedText.Text;
                                }
                            }
                            break;

                        case "String":
                            // A string-typed cell without a formula keeps val empty and is
                            // skipped.
                            if (cell.CellFormula != null) // String formulas have a string element in value element.
                            {
                                val = cell.CellValue.Text;
                            }
                            break;

                        default:
                            throw new Exception("Unknown cell type \"" + cell.DataType.Value.ToString() + "\"");
                    }

                    if (String.IsNullOrEmpty(val))
                    {
                        continue;
                    }

                    TagBase tag = searchTag(tagType, val);
                    if (tag == null)
                    {
                        continue;
                    }

                    tag.fullContents = val;
                    tag.cell = cell;
                    tag.rowNumber = rowNumber;
                    // The column is read from the cell reference, not from the loop counter.
                    tag.columnNumber = new UInt32Value((uint)WorksheetAccessor.GetColumnNumber(cell.CellReference.Value));

                    // Hashtable should be resolved before checking the list (as it may remove the list from the sheet)
                    //
                    if (tag.preEvaluateParameters())
                    {
                        tag.processTag();
                    }
                }
            }
        }

        private void processComments(string tagType)
        {
            foreach (Text text in worksheet.WorksheetPart.WorksheetCommentsPart.Comments.Descendants<Text>())
            {
                // The same text is searched again after each tag, so processTag must change
                // text.Text so that this tag is no longer found. Otherwise the loop never ends.
                // The loop exits only when searchTag returns null or throws.
                while (true) // All tags are searched from the text: may be more than one tag per text.
                {
                    string val = text.Text;
                    TagBase tag = searchTag(tagType, val);
                    if (tag == null)
                    {
                        break; // SeachTag returns null when the tag is not found: so after not finding a tag there is no need to search for more.
                    }

                    tag.fullContents = val;
                    tag.commentTag = true;
                    tag.relatedElement = text;

                    // Hashtable should be resolved before checking the list (as it may remove the list from the sheet)
                    //
                    if (tag.preEvaluateParameters())
                    {
                        tag.processTag();
                    }
                }
            }

            // Remove empty comments
            //
            foreach (Comment commentToRemove in this.commentsToRemove)
            {
                // The list is filled by tags while they run. It is emptied after each tag type so
                // the same comment is not removed twice.
                worksheet.WorksheetPart.WorksheetCommentsPart.Comments.CommentList.RemoveChild<Comment>(commentToRemove);
            }
            this.commentsToRemove = new List<Comment>();
        }

        private TagBase searchTag(string tagType, string searchText)
        {
            string searchTagStartString = "<#" + tagType + " ";
            if (searchText.Contains(searchTagStartString))
            {
                TagBase tag = TagBase.instantiate(tagType, this, context);

                // Tag start position (tag is found from comments too, so its position may not be zero)
                int startIndex = searchText.IndexOf(searchTagStartString);
                string tagTxt = searchText.Substring(startIndex);
                int paramIndex = ("<#" + tagType).Length; // Index of the first parameter character
                // The search string ends with a space, so the character right after the tag type
                // is always a space. Any further spaces are skipped here.
                while (tagTxt[paramIndex].Equals(' '))
                {
                    paramIndex++;
                }

                do
                {
                    // This is the length of the text between the current position and the next
                    // '='. It is negative when no '=' follows (IndexOf returns -1), and zero when
                    // '=' comes immediately, that is, when the name is empty.
                    int beginIndex = tagTxt.IndexOf("=", paramIndex) - paramIndex; // Index of the equalmark
                    if (beginIndex <= 0) // found nothing
                    {
                        throw new ContextException("Fatal error in parsing tag (parameter name at position " + (paramIndex + 1) + ")", "Related content", tagTxt);
                    }

                    // Ignore spaces found between the equal mark and the parameter name
                    //
                    string paramName = tagTxt.Substring(paramIndex, beginIndex).Trim();
                    // The index moves over the trimmed name only, so trailing spaces before '='
                    // are not skipped. The '=' check below then fails.
                    paramIndex += paramName.Length; // Move the index over the parameter name
                    // Unescaping happens after the index has moved, so the index stays based on
                    // the raw text.
                    paramName = paramName.Replace(@"\""", @"""");

                    // Equal sign, apostrof,value-apostrof
                    //
                    if (tagTxt[paramIndex] != '=')
                    {
                        throw new ContextException("Error in parsing a tag (equals sign is missing at position " + (paramIndex + 1) + ")", "Related content", tagTxt);
                    }
                    paramIndex++;

                    // '==' denotes that the parameter value is an expression
                    bool isExpression = false;
                    if (tagTxt[paramIndex] == '=')
                    {
                        isExpression = true;
                        paramIndex++;
                    }

                    // '"'
                    if (!TagBase.QUOTATION_MARKS.Contains(tagTxt[paramIndex]))
                    {
                        throw new ContextException("Error in parsing a tag (quotation mark is missing at position " + (paramIndex + 1) + ")", "Related content", tagTxt);
                    }
                    paramIndex++;

                    int endIndex = paramIndex - 1;
                    do
                    {
                        endIndex++;
                        // IndexOfAny returns -1 when no closing quote exists. The check below
                        // turns that into a parse error.
                        endIndex = tagTxt.IndexOfAny(TagBase.QUOTATION_MARKS, endIndex);
                        if (endIndex < 1)
                        {
                            throw new ContextException("Error in parsing tag (end quotation char position at position " + (paramIndex + 1) + ")", "Related content", tagTxt);
                        }
                    }
                    while (tagTxt[endIndex - 1] == '\\'); // Find the correct destinationTagBeginIndex even if the first is a escape character

                    if ((endIndex - paramIndex) < 0)
                    {
                        throw new ContextException("Error in parsing tags (parameter value at position " + (paramIndex + 1) + ")", "Related content", tagTxt);
                    }
                    string paramValue = tagTxt.Substring(paramIndex, endIndex - paramIndex);
                    // Moves the index past the closing quote.
                    paramIndex = endIndex + 1;

                    // Duplicate names are checked after unescaping, so \"a and "a count as the
                    // same name.
                    if (tag.parameters.ContainsKey(paramName))
                    {
                        throw new ContextException("Error in parsing tag (parameter already exists at position " + (paramIndex + 1) + ")", "Related content", tagTxt);
                    }

                    // Replace escape symbols with real characters to make it possible to get unescaped values from the parameters.
                    paramValue = paramValue.Replace(@"\""", @"""").Replace(@"\“", "“").Replace(@"\”", "”");

                    // Set parsed and formatted string as the correct parameter object type (e.g. string, ConcatFunction)
                    object paramParsedValue;
                    if (isExpression)
                    {
                        // A value written with '==' is converted into an expression object.
                        // Otherwise the value stays a plain string.
                        paramParsedValue = context.getExpressionEngine().convertToExpression(paramValue);
                    }
                    else
                    {
                        paramParsedValue = paramValue;
                    }

                    tag.parameters.Add(paramName, paramParsedValue);

                    // Check if the new character is a space or destinationTagBeginIndex mark
                    while (tagTxt.Length > paramIndex && tagTxt[paramIndex].Equals(' '))
                    {
                        paramIndex++;
                    }
                    // Running out of text before '>' means the tag was never closed.
                    if (tagTxt.Length <= paramIndex)
                    {
                        throw new ContextException("Tag ended prematurely", "Related content", tagTxt);
                    }
                }

                // Tag complete
                //
                while (tagTxt[paramIndex] != '>');
                // Both indexes are relative to the whole searched text, and endIndex is exclusive.
                // For example, in ab<#X p="1"> the tag starts at 2, the '>' sits at offset 9 of
                // the tag, and endIndex is 2 + 9 + 1 = 12.
                tag.tagContents = tagTxt.Substring(0, paramIndex + 1); // Including the closing character '>'
                tag.startIndex = startIndex;
                tag.endIndex = startIndex + paramIndex + 1;

                return tag;
            }

            return null; // Tag not found
        }


        public Row findOrCreateRow(uint rowNumber)
        {
            Row row;
            // New rows are placed after the highest existing row below rowNumber, which keeps rows
            // sorted by index. With no lower row, the row is placed first.
            if (worksheet.Elements<SheetData>().First().Elements<Row>().Where(r => r.RowIndex == rowNumber).Count() > 0)
            {
                row = worksheet.Elements<SheetData>().First().Elements<Row>().Where(r => r.RowIndex == rowNumber).First();
            }
            else
            {
                // Create a new row.
                row = new Row() { RowIndex = rowNumber };

                // If the worksheet xml document does not contain the correct row, it is created.
                // The correct position of the new row is after the previous row or rows (if the previous does not exist)
                Row previousRow = worksheet.Elements<SheetData>().First().Elements<Row>().OrderBy(r => r.RowIndex.Value).Where(r => r.RowIndex.Value < rowNumber).LastOrDefault();
                if (previousRow == null)
                {
                    worksheet.Elements<SheetData>().First().PrependChild(row);
                }
                else
                {
                    previousRow.InsertAfterSelf(row);
                }
            }
            return row;
        }

        public Row findRow(uint rowNumber)
        {
            return worksheet.Elements<SheetData>().First().Elements<Row>().Where(r => r.RowIndex == rowNumber).FirstOrDefault();
        }

        public Cell findCell(uint rowNumber, uint columnNumber)
        {
            String columnId = WorksheetAccessor.GetColumnId((int)columnNumber);
            String cellName = columnId + rowNumber;

            Row row;
            if (worksheet.Elements<SheetData>().First().Elements<Row>().Where(r => r.RowIndex == rowNumber).Count() > 0)
            {
                row = worksheet.Elements<SheetData>().First().Elements<Row>().Where(r => r.RowIndex == rowNumber).First();
            }
            else
            {
                return null;
            }

            if (row.Elements<Cell>().Where(c => c.CellReference != null && c.CellReference.Value == cellName).Count() > 0)
            {
                // The earlier check guarantees a match, so the null guard is not repeated here.
                return row.Elements<Cell>().Where(c => c.CellReference.Value == cellName).First();
            }
            return null;
        }

        public Cell findOrCreateCell(uint rowNumber, uint columnNumber)
        {
            String columnId = WorksheetAccessor.GetColumnId((int)columnNumber);
            String cellName = columnId + rowNumber;

            Row row = findOrCreateRow(rowNumber);

            // If the worksheet xml document does not contain a cell in "columnId" + "rowIndex", it is created.
            // The correct position of the new cell in a row is after the previous cell specified by "columnId".
            if (row.Elements<Cell>().Where(c => c.CellReference.Value == cellName).Count() > 0)
            {
                return row.Elements<Cell>().Where(c => c.CellReference.Value == cellName).First();
            }

            Cell refCell = null;
            // The new cell goes before the first cell with a higher column. When no such cell
            // exists, refCell stays null and the cell is added at the end of the row.
            foreach (Cell cell in row.Elements<Cell>())
            {
                if (WorksheetAccessor.GetColumnNumber(cell.CellReference.Value) > columnNumber)
                {
                    refCell = cell;
                    break;
                }
            }

            Cell newCell = new Cell() { CellReference = cellName };
            row.InsertBefore(newCell, refCell);
            return newCell;
        }

        public uint copyWorksheetContentsBetweenWorkbooks(uint destinationTopRow, uint destinationLeftColumn, WorkSheet sourceWorksheet)
        {
            uint lastRow = 0;
            foreach (Row row in sourceWorksheet.worksheet.Elements<SheetData>().First().Elements<Row>())
            {
                // Source rows and columns are offset so that source A1 lands on the given top-left
                // destination cell. For example, source C2 with destination top 10 and left 5 goes
                // to row 11, column 7.
                uint currentRow = (uint)row.RowIndex;
                lastRow = currentRow;
                foreach (Cell sourceCell in row.Elements<Cell>())
                {
                    uint sourceCellColumn = (uint)WorksheetAccessor.GetColumnNumber((String)sourceCell.CellReference);
                    uint destinationColumn = destinationLeftColumn + sourceCellColumn - 1;
                    this.copyCellBetweenWorkbooks(currentRow, sourceCellColumn, (destinationTopRow + currentRow - 1), destinationColumn, sourceWorksheet);
                }
            }
            // Returns the row index of the last source row element, not the destination row.
            return lastRow;
        }

        public void copyCellBetweenWorkbooks(uint sourceRow, uint sourceColumn, uint destinationRow, uint destinationColumn, WorkSheet sourceWorksheet)
        {
            // Find source cell and its shared string item if it exists (shared string needs to be created to destination also)
            //
            Cell sourceCell = sourceWorksheet.findCell(sourceRow, sourceColumn);
            SharedStringItem sourceStringItem = null;
            // Shared string indexes are local to each workbook, so the item itself is taken here
            // and re-inserted into the destination table below.
            if (sourceCell.DataType != null && sourceCell.DataType == CellValues.SharedString)
            {
                int sharedStringId = Convert.ToInt32(sourceCell.CellValue.Text);
                if (sourceWorksheet.excelWorkbook.sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count() <= sharedStringId)
                {
                    throw new Exception("Shared string item with index " + sharedStringId + " was not found.");
                }
                sourceStringItem = sourceWorksheet.excelWorkbook.sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(sharedStringId);
            }

            // Find destination Row and Cell. Create if not existing.
            //
            String columnId = WorksheetAccessor.GetColumnId((int)destinationColumn);
            String cellName = columnId + destinationRow;

            Row destinationRowObject = this.findOrCreateRow(destinationRow);

            // If the worksheet xml document does not contain a cell in "columnId" + "rowIndex", it is created.
            // The correct position of the new cell in a row is after the previous cell specified by "columnId".
            Cell destinationCell = null;
            if (destinationRowObject.Elements<Cell>().Where(c => c.CellReference.Value == cellName).Count() > 0)
            {
                destinationCell = destinationRowObject.Elements<Cell>().Where(c => c.CellReference.Value == cellName).First();
                this.copyCell(sourceCell, destinationCell);
            }
            else
            {
                // Create a new cell.
                destinationCell = new Cell();
                this.copyCell(sourceCell, destinationCell);

                // The new cell goes after the highest existing column below it, or at the end of
                // the row when there is none.
                Cell previousCell = destinationRowObject.Elements<Cell>().Where(c => WorksheetAccessor.GetColumnNumber(c.CellReference) < destinationColumn).OrderBy(c => WorksheetAccessor.GetColumnNumber(c.CellReference)).LastOrDefault();
                if (previousCell == null)
                {
                    destinationRowObject.AppendChild(destinationCell);
                }
                else
                {
                    previousCell.InsertAfterSelf(destinationCell);
                }
            }
            // The reference is set last, because copyCell does not copy it.
            destinationCell.CellReference = WorksheetAccessor.GetColumnId((int)destinationColumn) + destinationRow;

            // Insert the value for the new cell.
            // Note!!! Worksheet cell value must be a shared string item. The reason is that excel does not take the worksheet inlie string value (notice! inline string item) into account when calculating the worksheet.
            // The problem related to worksheets inknown to file. Worksheets that are inside the excel but not displayed in the browser, are calculated,
            // but their internal string values are stored in the string-wise-unknown (they are known to the inline strings value) data structure. The excel did not calculate worksheets unknown to browser, 
            // if inline string values were used, the values for those cells were empty (null). If shared string datastructure is used, the values are always calculated.
            if (sourceStringItem != null)
            {
                int newSharedStringItemIndex = excelWorkbook.insertSharedStringItem(sourceStringItem);
                // CellValue comes from the inner XML copied from the source cell, so it exists
                // here whenever the source was a shared string.
                destinationCell.CellValue.Text = Convert.ToString(newSharedStringItemIndex);
            }

            // Copy conditional fromattings and move it to a new element
            //
            ConditionalFormattingRule[] conditionalFormattings = sourceWorksheet.getCellConditionalFormattings(sourceRow, sourceColumn);
            if (conditionalFormattings.Length > 0)
            {
                ConditionalFormatting cf = new ConditionalFormatting(conditionalFormattings);
                cf.SequenceOfReferences = new ListValue<StringValue>();
                cf.SequenceOfReferences.Items.Add(new StringValue(WorksheetAccessor.GetColumnId((int)destinationColumn) + destinationRow));
                // Each copied cell gets its own conditional formatting element placed right after
                // SheetData. optimizeConditionalFormattings merges these later.
                worksheet.InsertAfter<ConditionalFormatting>(cf, worksheet.Descendants<SheetData>().First());
            }
        }

        public void copyCell(Cell source, Cell destination)
        {
            // The copied inner XML would otherwise carry a namespace declaration on each child.
            // That makes equal cells compare as different XML.
            destination.InnerXml = source.InnerXml.Replace(" xmlns:x=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"", ""); // Namespace messes things up because (reference to namespace uri will be included when comparing rows)
            destination.CellMetaIndex = source.CellMetaIndex;
            destination.ShowPhonetic = source.ShowPhonetic;
            destination.StyleIndex = source.StyleIndex;
            destination.DataType = source.DataType;
            destination.ValueMetaIndex = source.ValueMetaIndex;
        }

        public void setSharedStringCellValue(string value, UInt32Value rowNumber, UInt32Value columnNumber)
        {
            // The cell must already exist. findCell returns null for a missing cell, and none of
            // the setters create one.
            Cell cell = findCell(rowNumber, columnNumber);
            // An empty or null value clears both the value and the type, leaving an empty styled
            // cell.
            if (String.IsNullOrEmpty(value))
            {
                cell.CellValue = null;
                cell.DataType = null;
            }
            else
            {
                int newStringIndex = excelWorkbook.insertSharedStringItem(value);
                cell.CellValue = new CellValue(Convert.ToString(newStringIndex));
                cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            }
        }

        public void setCellValue(string value, uint rowNumber, uint columnNumber)
        {
            Cell cell = findCell(rowNumber, columnNumber);
            cell.DataType = null;
            if (String.IsNullOrEmpty(value))
            {
                cell.CellValue = null;
            }
            else
            {
                cell.CellValue = new CellValue(value);
            }
        }

        public void setCellNumericalValue(string value, uint rowNumber, uint columnNumber)
        {
            Cell cell = findCell(rowNumber, columnNumber);
            cell.DataType = null;
            cell.CellValue = new CellValue(value);
        }

        public void setCellDateValue(DateTime value, uint rowNumber, uint columnNumber)
        {
            DateTime excelEpoch = new DateTime(1899, 12, 30);
            // Serial day count from 1899-12-30, with the time of day as a fraction. For example,
            // 2000-01-01 00:00 gives 36526, and noon on that day gives 36526.5.
            double number = new TimeSpan(value.Ticks - excelEpoch.Ticks).TotalDays;
            Cell cell = findCell(rowNumber, columnNumber);
            // A null type is read as a number, so the serial day count displays as a date through
            // the cell style.
            cell.DataType = null; // null is same as Number
            // Convert.ToString uses the current culture, which may write a decimal comma. The file
            // format requires a point.
            cell.CellValue = new CellValue(Convert.ToString(number).Replace(",", ".")); // Change comma to point or Excel will say that file is broken ja data is not always shown correctly
        }

        public void setCellBooleanValue(bool value, uint rowNumber, uint columnNumber)
        {
            Cell cell = findCell(rowNumber, columnNumber);
            cell.DataType = new EnumValue<CellValues>(CellValues.Boolean);
            // Booleans are stored as 1 or 0.
            cell.CellValue = new CellValue((value ? "1" : "0"));
        }

        public void setFormulaValue(string formulaValue, uint rowNumber, uint columnNumber)
        {
            Cell cell = findCell(rowNumber, columnNumber);
            // The cached value is kept, and Excel recomputes the formula.
            cell.DataType = null;
            if (String.IsNullOrEmpty(formulaValue))
            {
                cell.CellFormula = null;
            }
            else
            {
                cell.CellFormula = new CellFormula(formulaValue);
            }
        }

        public void removeCell(uint rowNumber, uint columnNumber)
        {
            Cell cell = findCell(rowNumber, columnNumber);
            if (cell != null)
            {
                cell.Remove();
            }
            Row row = findRow(rowNumber);
            // A row left with no cells is removed as well.
            if (row != null && row.Elements<Cell>().Count() == 0)
            {
                row.Remove();
            }
        }

        public void moveRangeInWorksheet(uint topRow, uint leftColumn, uint bottomRow, uint rightColumn, int rowsToMove, int columnsToMove)
        {
            if (columnsToMove != 0)
            {
                throw new Exception("Moving a range laterally is not supported");
            }
            // uint plus int is evaluated as long, so a negative sum is detected here and does not
            // wrap. For example, topRow 2 with rowsToMove -3 gives -1.
            if (topRow + rowsToMove < 1)
            {
                throw new Exception("Cannot move to negative row numbers");
            }
            if (leftColumn + columnsToMove < 1)
            {
                throw new Exception("Cannot move to negative column numbers");
            }
            // This is checked after validation, so invalid input still throws even when nothing
            // would move.
            if (rowsToMove == 0 || topRow > bottomRow || leftColumn > rightColumn) // Nothing to do
            {
                return;
            }

            // Start moving rows: if moving down, start from the bottom. If moving up, start from the top.
            //
            uint startRow, stepSign;
            if (rowsToMove > 0)
            {
                // unchecked((uint)-1) is 4294967295. Adding it with unchecked arithmetic wraps
                // around and decreases the row counter by one.
                startRow = bottomRow; stepSign = unchecked((uint)-1);
            }
            else
            {
                startRow = topRow; stepSign = 1;
            }

            // Rows are walked bottom-up when moving down and top-down when moving up, so a
            // destination cell is never a source cell that has not been moved yet. For example,
            // with rows 3..5 moved by +2, row 5 goes to 7 first, then 4 to 6, then 3 to 5. The
            // loop ends when the counter leaves the range. Stepping below topRow, including the
            // unsigned wrap from 0, fails one of the two bounds.
            for (uint rowNumber = startRow; rowNumber >= topRow && rowNumber <= bottomRow; rowNumber = unchecked(rowNumber + stepSign))
            {
                // Range moved to the left or right direction could be optimized by processing the cells in reverse column order. However now there is
                // no use case for that, so just throw a not supported exception.
                for (uint columnIndex = leftColumn; columnIndex <= rightColumn; columnIndex++)
                {
                    // Add a new row if it does not already exists (needed for for all indices, because old cell is removed)
                    //
                    Cell oldCell = this.findCell(rowNumber, columnIndex);
                    // The destination row is created even when the source cell is missing, so
                    // empty rows can be left behind.
                    Row newRow = this.findOrCreateRow((uint)(rowNumber + rowsToMove));

                    // Find destination cell or add a new one (there is no services for this, handle with insertBefore etc. functions)
                    //
                    String cellName = WorksheetAccessor.GetColumnId((int)columnIndex) + (rowNumber + rowsToMove);
                    Cell newCell = newRow.Elements<Cell>().Where(c => c.CellReference != null && c.CellReference.Value == cellName).FirstOrDefault();
                    // A missing source cell clears the destination, so the moved range reproduces
                    // the gaps.
                    if (oldCell == null)
                    {
                        if (newCell != null)
                        {
                            newCell.Remove();
                        }
                        continue;
                    }

                    if (newCell == null)
                    {
                        newCell = new Cell();
                        copyCell(oldCell, newCell);

                        // Next add the destination to the correct position in the row element
                        // Note: lastOrDefault is important for the indexList, because the list my be for example: 1,2,3,9 and on emptyCell index then has a value of int 3.
                        Cell previousCell = newRow.Elements<Cell>().OrderBy(c => WorksheetAccessor.GetColumnNumber(c.CellReference.Value)).Where(c => WorksheetAccessor.GetColumnNumber(c.CellReference) < columnIndex).LastOrDefault();
                        if (previousCell == null)
                        {
                            newRow.AppendChild(newCell);
                        }
                        else
                        {
                            previousCell.InsertAfterSelf(newCell);
                        }
                    }
                    else
                    {
                        copyCell(oldCell, newCell);
                    }

                    // And finally reset the name of the cell after moving it
                    //
                    newCell.CellReference = cellName;
                    // The source is removed only after its contents are copied.
                    oldCell.Remove();
                }
            }
        }

        public void clearRange(uint topRow, uint leftColumn, uint bottomRow, uint rightColumn)
        {
            for (uint rowIndex = topRow; rowIndex <= bottomRow; rowIndex++)
            {
                for (uint columnIndex = leftColumn; columnIndex <= rightColumn; columnIndex++)
                {
                    this.removeCell(rowIndex, columnIndex);
                }
            }
        }

        public void addHyperlink(string reference, string tooltip, Uri uri)
        {
            // Add a hyperlink element as the last
            //
            Hyperlinks hyperlinks = null;
            if (worksheet.Elements<Hyperlinks>().Count() == 0)
            {
                PageMargins pageMargins = worksheet.Descendants<PageMargins>().FirstOrDefault();
                hyperlinks = new Hyperlinks();
                if (pageMargins == null)
                {
                    worksheet.Append(hyperlinks);
                }
                else
                {
                    // Hyperlinks are inserted before PageMargins, which keeps the element order
                    // the schema expects.
                    worksheet.InsertBefore(hyperlinks, pageMargins);
                }
            }
            else
            {
                hyperlinks = worksheet.Elements<Hyperlinks>().First();
            }

            // The relationship is created as external, so the link target is not stored as a part
            // in the package.
            HyperlinkRelationship relationship = worksheet.WorksheetPart.AddHyperlinkRelationship(uri, true);
            Hyperlink hyperlink = new Hyperlink() { Reference = reference, Tooltip = tooltip, Id = relationship.Id };
            hyperlinks.Append(hyperlink);
        }

        public ConditionalFormattingRule[] getCellConditionalFormattings(uint rowNumber, uint columnNumber)
        {
            List<ConditionalFormattingRule> conditionalFormattings = new List<ConditionalFormattingRule>();
            foreach (ConditionalFormatting conditionalFormatting in worksheet.Elements<ConditionalFormatting>())
            {
                // The cell matches when it falls inside any of the element's references.
                if (DynamicExcelReportsContext.belongsCellToRange(conditionalFormatting.SequenceOfReferences, rowNumber, columnNumber))
                {
                    foreach (ConditionalFormattingRule rule in conditionalFormatting.Elements<ConditionalFormattingRule>())
                    {
                        // The rules are cloned so that the source worksheet is left unchanged and
                        // the copies can be attached to another tree.
                        conditionalFormattings.Add((ConditionalFormattingRule)rule.Clone());
                    }
                }
            }
            return conditionalFormattings.ToArray();
        }

        private void optimizeConditionalFormattings()
        {
            // Conditional-formatting-element contains formatting information for some cells in a worksheet.
            // There must be one conditional-formatting-element per range of cells: if there are ranges with multiple (different)
            // formattings in them, they must be placed in separate conditional-formatting-elements. This may result to situation
            // where element contains huge pile of references to ranges of cells separated by space character, which for some reason
            // requires to much time to process. Usually formattings with similar styles are placed close to each other, so it is
            // better to combine (those with similar formattings) conditional-formatting-elements together if it is possible.
            // This way the more cells formattings are combined to same conditional-formatting-element, the faster the processing
            // goes as loops are done to all elements and rules that exist in the range cells!

            // First collect all conditional-formatting-elements that contains only one sequence of cells,
            // the conditional-formatting-rules (children of those elements) must be identical and those can be removed after collecting the data.
            Dictionary<string, List<string>> conditionalFormattings = new Dictionary<string, List<string>>(); // <xml, cell references>
            Dictionary<string, ConditionalFormattingRule> conditionalFormattingRules = new Dictionary<string, ConditionalFormattingRule>(); // <xml, rule>
            List<ConditionalFormatting> conditionalFormattingElementsToRemove = new List<ConditionalFormatting>();
            // Only elements whose reference is a single cell are merged. Elements with ranges or
            // with several references are left as they are.
            foreach (ConditionalFormatting conditionalFormatting in worksheet.Elements<ConditionalFormatting>().Where(c => !c.SequenceOfReferences.ToString().Contains(":") && !c.SequenceOfReferences.ToString().Contains(" "))) // More than one whitespace in here indicates that there are may be multiple rectangle area references
            {
                foreach (ConditionalFormattingRule rule in conditionalFormatting.Elements<ConditionalFormattingRule>())
                {
                    // Priority is reset before OuterXml is taken, so rules that differ only in
                    // priority produce the same key and are grouped together.
                    rule.Priority = 1; // Priority off the rules are changed afterwards, so that each still has a unique priority
                    string conditionalFormattingRuleXmlText = rule.OuterXml;
                    if (!conditionalFormattings.ContainsKey(conditionalFormattingRuleXmlText))
                    {
                        conditionalFormattings.Add(conditionalFormattingRuleXmlText, new List<string>());
                    }
                    conditionalFormattings[conditionalFormattingRuleXmlText].Add(conditionalFormatting.SequenceOfReferences);
                    if (!conditionalFormattingRules.ContainsKey(conditionalFormattingRuleXmlText))
                    {
                        conditionalFormattingRules.Add(conditionalFormattingRuleXmlText, (ConditionalFormattingRule)rule.Clone());
                    }
                }
                conditionalFormattingElementsToRemove.Add(conditionalFormatting);
            }
            foreach (ConditionalFormatting conditionalFormattingToRemove in conditionalFormattingElementsToRemove)
            {
                conditionalFormattingToRemove.Remove();
            }

            // Draw all ranges of cells that belong to the same conditional-formatting-ruleXmlText together and form a new conditional-formatting-element for each one
            //
            int priority = 1;
            foreach (string conditionalFormattingRuleXmlText in conditionalFormattingRules.Keys)
            {
                conditionalFormattings[conditionalFormattingRuleXmlText].Sort(new CellReferenceComparer());
                while (conditionalFormattings[conditionalFormattingRuleXmlText].Count > 0)
                {
                    // Process single ranges at a time:
                    // If same range is added multiple times, it doesn't matter as references are removed from the list after processing one range
                    // One range is draw rightwards and from it's both corners downwards.
                    //

                    // Left-top cell of the range
                    //
                    uint topRow = DynamicExcelReportsContext.getRowNumber((string)conditionalFormattings[conditionalFormattingRuleXmlText][0]);
                    uint leftColumn = (uint)WorksheetAccessor.GetColumnNumber(conditionalFormattings[conditionalFormattingRuleXmlText][0]);

                    // Expand left-top-cell downwards and rightwards, until possible (when next cell is not in list)
                    //
                    uint bottomRow = topRow;
                    uint rightColumn = leftColumn;
                    uint widestColumn = uint.MaxValue;
                    // The rectangle grows right along the bottom row and, when it can go no
                    // further, grows down by one row starting again from the left column. For
                    // example, A1, B1 and A2 give A1:A2, and B1 is left in the list for a later
                    // pass.
                    while (true)
                    {
                        if (rightColumn < widestColumn && conditionalFormattings[conditionalFormattingRuleXmlText].Contains(WorksheetAccessor.GetColumnId((int)(rightColumn + 1)) + bottomRow))
                        {
                            rightColumn++;
                            continue;
                        }
                        if (conditionalFormattings[conditionalFormattingRuleXmlText].Contains(WorksheetAccessor.GetColumnId((int)leftColumn) + (bottomRow + 1)))
                        {
                            bottomRow++;
                            widestColumn = rightColumn;
                            rightColumn = leftColumn; // Start checking from the left side when going downwards
                            continue;
                        }
                        break;
                    }

                    // Remove the new checked cell ranges from the list
                    //
                    for (uint rowNumber = topRow; rowNumber <= bottomRow; rowNumber++)
                    {
                        for (uint columnNumber = leftColumn; columnNumber <= rightColumn; columnNumber++)
                        {
                            // Removing the covered cells guarantees the while loop ends, because
                            // each pass removes at least the top-left cell.
                            conditionalFormattings[conditionalFormattingRuleXmlText].Remove(WorksheetAccessor.GetColumnId((int)columnNumber) + rowNumber);
                        }
                    }

                    // Set new priority (is decreased when number is bigger, thus priority number 1 means the highest priority) (the priority numbers have to be unique)
                    //
                    conditionalFormattingRules[conditionalFormattingRuleXmlText].Priority = priority;
                    priority++;

                    // Create a new conditional-formatting-element for the range / the most outer element for the rule: range is added to it's sequence-of-references
                    //
                    ConditionalFormatting newConditionalFormatting = new ConditionalFormatting((ConditionalFormattingRule)conditionalFormattingRules[conditionalFormattingRuleXmlText].Clone());
                    newConditionalFormatting.SequenceOfReferences = new ListValue<StringValue>();
                    string range = null;
                    if (leftColumn != rightColumn || topRow != bottomRow) // If range is not 1x1 cell
                    {
                        range = WorksheetAccessor.GetColumnId((int)leftColumn) + topRow + ":" + WorksheetAccessor.GetColumnId((int)rightColumn) + bottomRow;
                    }
                    else
                    {
                        range = WorksheetAccessor.GetColumnId((int)leftColumn) + topRow;
                    }
                    newConditionalFormatting.SequenceOfReferences.Items.Add(new StringValue(range));

                    // Insert the new conditional-formatting-element before the cells and after previous conditional-formatting elements (if such exists)
                    //
                    OpenXmlElement previousElement = worksheet.Descendants<SheetData>().First();
                    // New elements are inserted after the first existing conditional formatting,
                    // or after SheetData and the elements that must precede conditional formatting
                    // when there is none, so the elements do not keep the order they were created in.
                    if (worksheet.Descendants<ConditionalFormatting>().Count() > 0)
                    {
                        previousElement = worksheet.Descendants<ConditionalFormatting>().First();
                    }
                    else
                    {
                        previousElement = worksheet.ChildElements.Where(e => e is SheetData || e is SheetCalculationProperties || e is SheetProtection || e is ProtectedRanges || e is Scenarios || e is AutoFilter || e is SortState || e is DataConsolidate || e is CustomSheetViews || e is MergeCells || e is PhoneticProperties).Last();
                    }
                    worksheet.InsertAfter(newConditionalFormatting, previousElement);
                }
            }
        }


        public uint getLastRowNumber()
        {
            Row row = worksheet.Elements<SheetData>().First().Elements<Row>().OrderBy(r => r.RowIndex.Value).LastOrDefault();
            if (row == null)
            {
                // Worksheet has no rows
                return 0;
            }
            return (uint)row.RowIndex;
        }

        public uint getLastColumnNumber(uint rowNumber = 0)
        {
            uint lastColumn = 0;
            if (rowNumber == 0)
            {
                foreach (Row row in worksheet.Elements<SheetData>().First().Elements<Row>())
                {
                    // The cast assumes the last child of a row is a cell.
                    Cell cell = (Cell)row.LastChild; // LastChild returns null if there are no children
                    if (cell != null)
                    {
                        uint thisColumn = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference.Value);
                        if (thisColumn > lastColumn)
                        {
                            lastColumn = thisColumn;
                        }
                    }
                }
            }
            else
            {
                // rowNumber 0 means all rows. Any other value looks at that row only.
                Row row = worksheet.Elements<SheetData>().First().Elements<Row>().Where(r => r.RowIndex.Value == rowNumber).FirstOrDefault();
                if (row == null)
                {
                    // Worksheet has no rows
                    return 0;
                }
                Cell cell = (Cell)row.LastChild; // LastChild returns null if there are no children
                if (cell == null)
                {
                    return 0;
                }
                lastColumn = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference.Value);
            }
            return lastColumn;
        }

        public void remove()
        {
            string Sheetid = "";
            WorkbookPart BookPart;
            BookPart = this.excelWorkbook.document.WorkbookPart;
            var pivotTables = BookPart.PivotTableCacheDefinitionParts;

            Dictionary<PivotTableCacheDefinitionPart, string> pivotCachesToDelete = new Dictionary<PivotTableCacheDefinitionPart, string>();

            foreach (var pivotTable in pivotTables)
            {
                // Collects the pivot cache definitions whose source is this sheet, so that they
                // are deleted together with it.
                var result = pivotTable.PivotCacheDefinition.Descendants<CacheSource>().Where(s => s.WorksheetSource != null && (string)s.WorksheetSource.Sheet == this.worksheetName).Count();
                if (result > 0)
                {
                    pivotCachesToDelete.Add(pivotTable, pivotTable.ToString());
                }
            }

            foreach (KeyValuePair<PivotTableCacheDefinitionPart, string> pivotCache in pivotCachesToDelete)
            {
                BookPart.DeletePart(pivotCache.Key);
            }


            Sheet theSheet = BookPart.Workbook.Descendants<Sheet>().Where(s => s.Name == this.worksheetName).FirstOrDefault();
            if (theSheet == null)
            {
                return;
            }

            //Remove the sheet reference from the workbook.           
            Sheetid = theSheet.SheetId;

            WorksheetPart part = (WorksheetPart)BookPart.GetPartById(theSheet.Id);
            theSheet.Remove();
            BookPart.DeletePart(part);

            // Delete the defined name

            DefinedNames definedNames = BookPart.Workbook.Descendants<DefinedNames>().FirstOrDefault();
            if (definedNames != null)
            {
                List<DefinedName> definedNamesToRemove = new List<DefinedName>();
                foreach (DefinedName definedName in definedNames)
                {
                    // Defined names are matched by the sheet name followed by '!' anywhere in
                    // their formula.
                    if (definedName.Text.Contains(this.worksheetName + "!"))
                    {
                        definedNamesToRemove.Add(definedName);
                    }
                }
                foreach (DefinedName definedNameToRemove in definedNamesToRemove)
                {
                    definedNameToRemove.Remove();
                }
            }

            // Calculation chain Part also needs to be modificated. Remove references to removed sheet.

            CalculationChainPart chain = BookPart.CalculationChainPart;
            if (chain != null)
            {
                var toberemoved = chain.CalculationChain.Descendants<CalculationCell>().Where(c => (string)c.SheetId == Sheetid);
                // Matches are copied to a list first, because removing elements while enumerating
                // them would break the enumeration.
                List<CalculationCell> toremove = new List<CalculationCell>();
                foreach (var calculationCell in toberemoved)
                {
                    toremove.Add(calculationCell);
                }

                foreach (var rem in toremove)
                {
                    rem.Remove();
                }

                // If chain is empty after all modifications, delete it.
                if (chain.CalculationChain.Count() == 0)
                {
                    BookPart.DeletePart(chain);
                }
            }
        }

        public String getWorksheetParameters()
        {
            List<string> parameters = new List<string>();
            foreach (string key in this.sheetInputParameters.Keys)
            {
                // Formats each input parameter as name="value", using the workbook date format,
                // for error messages.
                parameters.Add(key + "=\"" + QPRWSECommonFunctions.presentObjectAsString(this.sheetInputParameters[key], this.excelWorkbook.dateFormat) + "\"");
            }
            return String.Join(", ", parameters.ToArray());
        }

    }
}
