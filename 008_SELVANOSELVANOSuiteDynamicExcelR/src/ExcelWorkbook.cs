/*
 * Fills an Excel template in memory to produce a finished report. The constructor copies the
 * template bytes into a private stream, taking them from the argument, the context cache or the
 * file store. It then opens the package for editing, prepares the shared string table, maps named
 * cell styles to cell-format indexes and registers a WorkSheet per sheet name. Next it processes
 * each sheet not listed as a sub-worksheet (or only the requested one), removes the
 * sub-worksheets, drops book views pointing past the last sheet, optionally validates and closes
 * the document. Any failure is rethrown as a ContextException naming the report and its
 * parameters.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using DocumentFormat.OpenXml.Validation;

namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    public class ExcelWorkbook : IDisposable
    {
        /// <summary>
        /// Working copy of the template; the document is opened over it, and after Close it holds
        /// the finished workbook returned by getContentAsByteArray.
        /// </summary>
        private MemoryStream memoryStream = new MemoryStream();
        public SpreadsheetDocument document;
        public String reportPath;
        private DynamicExcelReportsContext context;
        public SharedStringTablePart sharedStringTablePart;
        public Dictionary<String, Object> reportInputParameters;
        public String reportName;
        public String contentDispositionType;
        public bool validate;
        public String excelFileExtension;
        /// <summary>
        /// Names of sheets that the processing loop skips and that are removed once processing
        /// ends.
        /// </summary>
        public List<String> subWorksheets = new List<String>();
        /// <summary>
        /// Maps a named cell style to a zero-based index into the stylesheet's CellFormats, filled
        /// from the template's CellStyles.
        /// </summary>
        public Dictionary<String, uint> cellStyles = new Dictionary<string, uint>();
        /// <summary>
        /// One WorkSheet per sheet name, used by getWorksheet and when sub-worksheets are removed.
        /// </summary>
        public Dictionary<String, WorkSheet> worksheets = new Dictionary<string, WorkSheet>();
        public bool reportSettingsTagProcessed;
        public String dateFormat;

        public ExcelWorkbook(String reportPath, byte[] templateData, Dictionary<String, Object> reportInputParameters, 
            DynamicExcelReportsContext context, String processOnlyWorksheetName = null)
        {
            this.reportPath = reportPath;
            this.context = context;
            this.reportInputParameters = reportInputParameters;
            // Default format used when getReportParameters renders date values.
            dateFormat = "yyyy-MM-dd";

            String templateId;
            // Supplied bytes take precedence over the path; with neither, the report cannot be
            // located.
            if (templateData != null)
            {
                templateId = null;
            }
            else if (reportPath != null && reportPath != "")
            {
                templateId = reportPath;
            }
            else
            {
                throw new Exception("Tried processing a report where both report name and report template id are missing.");
            }

            if (templateData != null)
            {
                // Copying into the expandable owned stream lets the edited package grow and leaves
                // the supplied array unchanged.
                new MemoryStream(templateData).CopyTo(this.memoryStream);
            }
            else
            {
                if (context.loadedTemplates.ContainsKey(templateId))
                {
                    new MemoryStream(context.loadedTemplates[templateId]).CopyTo(this.memoryStream);
                }
                else
                {
                    // First use of this path: the bytes are read from the file store and cached
                    // under reportPath for later workbooks on the same context.
                    byte[] fileData = context.getFileStore().getFileAsByteArray(reportPath);
                    this.memoryStream.Write(fileData, 0, fileData.Length);
                    context.loadedTemplates.Add(reportPath, fileData);
                }
            }

            try
            {
                try
                {
                    document = SpreadsheetDocument.Open(memoryStream, true);
                }
                catch (Exception e)
                {
                    throw new Exception("Error in opening Office Open XML document. Probably the document is not valid Office Open XML document.", e);
                }

                // Reuses the first shared string part, or adds one if the template has none, so
                // text cells can always be appended.
                if (document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
                {
                    sharedStringTablePart = document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                }
                else
                {
                    sharedStringTablePart = document.WorkbookPart.AddNewPart<SharedStringTablePart>();
                }
                if (sharedStringTablePart.SharedStringTable == null)
                {
                    sharedStringTablePart.SharedStringTable = new SharedStringTable();
                }
                // Count and UniqueCount are optional; clearing them keeps the saved table from
                // carrying totals that stop matching once items are appended.
                sharedStringTablePart.SharedStringTable.Count = null;
                sharedStringTablePart.SharedStringTable.UniqueCount = null;

                if (document.WorkbookPart.WorkbookStylesPart != null && document.WorkbookPart.WorkbookStylesPart.Stylesheet != null)
                {
                    // Maps each style name to the first CellFormat with the same FormatId.
                    // Example: formats with FormatIds 0, 0, 3 and a style "Good" with FormatId 3
                    // give cellStyles["Good"] = 2. Styles with no matching format are left out,
                    // and a repeated style name makes Dictionary.Add throw.
                    foreach (CellStyle style in document.WorkbookPart.WorkbookStylesPart.Stylesheet.CellStyles)
                    {
                        if (document.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().Where(c => c.FormatId.Value == style.FormatId.Value).Count() > 0)
                        {
                            uint cellFormatIndex = 0;
                            foreach (CellFormat cf in document.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats)
                            {
                                if (cf.FormatId.Value == style.FormatId.Value)
                                {
                                    break;
                                }
                                cellFormatIndex += 1;
                            }
                            cellStyles.Add(style.Name, cellFormatIndex);
                        }
                    }
                }

                // The first pass registers every sheet so getWorksheet can reach any of them while
                // the second pass runs; two sheets with the same name abort the report.
                foreach (Sheet sheetElement in document.WorkbookPart.Workbook.Descendants<Sheet>())
                {
                    WorkSheet worksheet = new WorkSheet(sheetElement.Id, reportInputParameters, this, context);
                    if (worksheets.ContainsKey(sheetElement.Name))
                    {
                        throw new Exception("Worksheet with name \"" + sheetElement.Name + "\" has already been added");
                    }
                    else
                    {
                        worksheets.Add(sheetElement.Name, worksheet);
                    }
                }

                foreach (Sheet sheetElement in document.WorkbookPart.Workbook.Descendants<Sheet>())
                {
                    if (subWorksheets.Contains(sheetElement.Name)) continue;

                    // With no name given every sheet is processed; otherwise only the sheet with
                    // that name is.
                    if (String.IsNullOrEmpty(processOnlyWorksheetName) || (!String.IsNullOrEmpty(processOnlyWorksheetName) && sheetElement.Name == processOnlyWorksheetName))
                    {
                        WorkSheet worksheet = new WorkSheet(sheetElement.Id, reportInputParameters, this, context);

                        if (sheetElement == null)
                        {
                            throw new Exception("Sheet element was not found with worksheet part id \"" + sheetElement.Id + "\"");
                        }
                        worksheet.processWorksheet();
                    }
                }

                // Sub-worksheets stay in the workbook until every other sheet has been processed,
                // then each is removed through its registered WorkSheet; a name missing from
                // worksheets throws KeyNotFoundException.
                foreach (String subWorksheetName in subWorksheets)
                {
                    worksheets[subWorksheetName].remove();
                }

                // Counted after removal, so a view whose zero-based ActiveTab is 3 is dropped when
                // only 3 sheets remain.
                uint sheetCount = (uint)document.WorkbookPart.Workbook.Descendants<Sheet>().Count();
                foreach (OpenXmlElement element in document.WorkbookPart.Workbook.BookViews.ChildElements)
                {
                    if (((WorkbookView)element).ActiveTab != null && ((WorkbookView)element).ActiveTab.Value >= sheetCount)
                    {
                        element.Remove();
                    }
                }
                // An empty BookViews element is removed entirely rather than left without views.
                if (document.WorkbookPart.Workbook.BookViews.Count() == 0)
                {
                    document.WorkbookPart.Workbook.BookViews = null;
                } 

                optimizeSharedStringsParts();

                // The extension follows the package type: macro-enabled workbooks and templates
                // give xlsm, and everything else gives xlsx.
                if (document.DocumentType == DocumentFormat.OpenXml.SpreadsheetDocumentType.MacroEnabledWorkbook ||
                    document.DocumentType == DocumentFormat.OpenXml.SpreadsheetDocumentType.MacroEnabledTemplate)
                {
                    excelFileExtension = "xlsm";
                }
                else
                {
                    excelFileExtension = "xlsx";
                }

                // Saving the table and workbook parts before Close writes the in-memory element
                // changes into the package.
                sharedStringTablePart.SharedStringTable.Save();
                document.WorkbookPart.Workbook.Save();

                // Values already set are kept. Otherwise the name is the last segment of
                // reportPath after either slash kind, so folder/sub\sales.xlsx gives sales.xlsx;
                // with no reportPath the name stays unset.
                if (reportName == null || reportName == "")
                {
                    if (this.reportPath != null)
                    {
                        reportName = this.reportPath.Substring(this.reportPath.Replace("/", "\\").LastIndexOf("\\") + 1);
                    }
                }
                if (contentDispositionType == null || contentDispositionType == "")
                {
                    contentDispositionType = "attachment";
                }

                // When validate is set, every validation error is collected and numbered from 1,
                // and one exception lists them all.
                if (validate)
                {
                    OpenXmlValidator validator = new OpenXmlValidator();
                    int count = 0;
                    List<String> errors = new List<string>();
                    foreach (ValidationErrorInfo error in validator.Validate(document))
                    {
                        errors.Add("Error " + (count + 1) + ": " + error.Description +
                                    "ErrorType: " + error.ErrorType +
                                    "Node: " + error.Node +
                                    "Path: " + error.Path.XPath +
                                    "Part: " + error.Part.Uri);
                        count++;
                    }
                    if (count > 0)
                    {
                        throw new Exception("Excel document validation error. Document generated by the application is not valid.\r\n" + String.Join("\r\n", errors.ToArray()));
                    }
                }

                // Closing saves the package into memoryStream; getContentAsByteArray relies on
                // this having happened.
                document.Close();
            }
            catch (Exception e)
            {
                // Wraps any failure, including the nested open error, with the report path and a
                // key=value list of its parameters.
                throw new ContextException(null, "Report", this.reportPath + " (" + this.getReportParameters() + ")", e);
            }
        }

        /// <summary>
        /// Throws an error naming the sheet, rather than KeyNotFoundException, when the name is
        /// unknown.
        /// </summary>
        public WorkSheet getWorksheet(String worksheetName)
        {
            if (!worksheets.ContainsKey(worksheetName))
            {
                throw new Exception("Tried to find worksheet \"" + worksheetName + "\" which doesn't exist");
            }
            return worksheets[worksheetName];
        }

        /// <summary>
        /// Returns the zero-based index the new item receives: with 5 items present it appends one
        /// and returns 5. Text is not deduplicated, so equal strings get separate indexes, and
        /// invalid XML characters are removed first.
        /// </summary>
        public int insertSharedStringItem(String text)
        {
            int newShareStringIndex = sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count();
            sharedStringTablePart.SharedStringTable.AppendChild(new SharedStringItem(new Text(QPRWSECommonFunctions.removeInvalidXMLChars(text))));
            return newShareStringIndex;
        }

        /// <summary>
        /// Uses the same indexing as the text overload, but copies the item's content as XML into a
        /// new element, so the source item keeps its own parent.
        /// </summary>
        public int insertSharedStringItem(SharedStringItem item)
        {
            int newShareStringIndex = sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count();
            SharedStringItem newSharedStringItem = new SharedStringItem();
            newSharedStringItem.InnerXml = item.InnerXml.Replace(" xmlns:x=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"", ""); //Because InnerXml of shared string item contains already XmlNamespace.
            sharedStringTablePart.SharedStringTable.AppendChild(newSharedStringItem);
            return newShareStringIndex;
        }

        private void optimizeSharedStringsParts()
        {
        }

        /// <summary>
        /// Releases the document first, then the backing stream.
        /// </summary>
        public void Dispose()
        {
            document.Dispose();
            memoryStream.Close();
            memoryStream.Dispose();
        }

        /// <summary>
        /// Copies the whole stream, so it holds the finished workbook only after the constructor
        /// has closed the document.
        /// </summary>
        public byte[] getContentAsByteArray()
        {
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Renders each parameter as key=value, formats values with dateFormat and joins the pairs
        /// with commas, e.g. region=North, limit=10.
        /// </summary>
        public String getReportParameters()
        {
            List<String> reportParameterValues = new List<string>();
            foreach (String key in reportInputParameters.Keys)
            {
                reportParameterValues.Add(key + "=" + QPRWSECommonFunctions.presentObjectAsString(reportInputParameters[key], dateFormat));
            }
            return String.Join(", ", reportParameterValues.ToArray());
        }
    }
}
