/*
 * Sets up the report context and provides helpers that test whether a cell falls inside a range.
 * The constructor adds the custom expression-function namespace to the settings and chooses four
 * context services before the base class is built. It then uses the given file store, or creates
 * one rooted at the mandatory templates path setting that accepts xlsx and xlsm files.
 * loadedTemplates caches template bytes by path for workbooks built with this context.
 * belongsCellToRange splits a space-separated range into parts, belongsCellToRangePart tests one
 * part, and getRowNumber extracts the row from a cell reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using OpenXmlPowerTools;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    public class DynamicExcelReportsContext : QuaveFenContext
    {
        /// <summary>
        /// Template bytes keyed by report path; ExcelWorkbook adds an entry on first load and
        /// copies from it afterwards, so a context reads each path from the file store at most
        /// once.
        /// </summary>
        public Dictionary<String, byte[]> loadedTemplates = new Dictionary<string, byte[]>();

        public const String SPREADSHEET_DOCUMENT_MEDIA_TYPE = @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        public const String SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE = @"SELVANO.SELVANOSuite.DynamicExcelReports.ExpressionEngineFunctions";
        public const String DEFAULT_FILE_TEMPLATE_PARAMETER = "report";
        public const String DER_TEMPLATES_PHYSICAL_PATH_SETTING = "dertemplatesphysicalpath";

        /// <summary>
        /// Both static helpers run as base-constructor arguments, so the settings already hold the
        /// functions namespace when the base class reads them.
        /// </summary>
        public DynamicExcelReportsContext(Dictionary<String, String> applicationSettings, FileStore fileStore = null) :
            base(appendApplicationSettings(applicationSettings), getEnabledContextServices())
        {
            List<String> derFileExtensions = new List<String>();
            derFileExtensions.Add(@"xlsx");
            derFileExtensions.Add(@"xlsm");

            if (fileStore == null)
            {
                // Default store: its root folder comes from the mandatory templates path setting,
                // it is limited to xlsx and xlsm extensions, and it does not cache.
                this.fileStore = new FileStore(getMandatoryApplicationSetting(DER_TEMPLATES_PHYSICAL_PATH_SETTING, ""), derFileExtensions, FileStoreMode.NoCache, true);
            }
            else
            {
                this.fileStore = fileStore;
            }
        }

        private static Dictionary<String, String> appendApplicationSettings(Dictionary<String, String> applicationSettings)
        {
            // Mutates and returns the caller's own dictionary, overwriting any value already
            // stored under this key.
            applicationSettings["applicationexpressionfunctionsnamespace"] = SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE;
            return applicationSettings;
        }

        private static ContextService[] getEnabledContextServices()
        {
            return new List<ContextService>() { ContextService.ExpressionEngine, ContextService.FileStore, ContextService.WebServices, ContextService.Logger }.ToArray();
        }

        /// <summary>
        /// Returns true as soon as one space-separated part holds the cell, and false for null,
        /// empty or no match. Example: "A1:B3 D5" with row 2 matches the first part if the column
        /// lies between A and B.
        /// </summary>
        public static bool belongsCellToRange(String range, uint rowNumber, uint columnNumber)
        {
            if (String.IsNullOrEmpty(range))
            {
                return false;
            }
            else
            {
                // Consecutive spaces yield empty parts, which belongsCellToRangePart rejects.
                String[] rangeParts = range.Split(new char[] { ' ' });
                foreach (String rangePart in rangeParts)
                {
                    if (belongsCellToRangePart(rangePart, rowNumber, columnNumber))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool belongsCellToRangePart(String rangepart, uint rowNumber, uint columnNumber)
        {
            if (String.IsNullOrEmpty(rangepart))
            {
                return false;
            }
            else
            {
                // Dollar signs are dropped so absolute references such as $A$1 compare like A1.
                rangepart = rangepart.Replace("$", "");
                if (rangepart.Contains(":"))
                {
                    // Splits at the first colon and uses inclusive bounds; the start must be the
                    // top-left corner, since a reversed range like B3:A1 can match no row.
                    String start = rangepart.Substring(0, rangepart.IndexOf(":"));
                    String end = rangepart.Substring(rangepart.IndexOf(":") + 1);

                    uint startRowNumber = getRowNumber(start);
                    // Column numbers come from WorksheetAccessor.GetColumnNumber, so callers must
                    // pass columnNumber in that same numbering.
                    uint startColNumber = (uint)WorksheetAccessor.GetColumnNumber(start);

                    uint endRowNumber = getRowNumber(end);
                    uint endColNumber = (uint)WorksheetAccessor.GetColumnNumber(end);

                    return startRowNumber <= rowNumber && endRowNumber >= rowNumber && startColNumber <= columnNumber && endColNumber >= columnNumber;
                }
                else
                {
                    uint startRowNumber = getRowNumber(rangepart);
                    uint startColNumber = (uint)WorksheetAccessor.GetColumnNumber(rangepart);

                    return rowNumber == startRowNumber && columnNumber == startColNumber;
                }
            }
        }

        /// <summary>
        /// Drops leading non-digit characters and parses the rest, so "AB12" becomes "12" and gives
        /// 12. The reference must contain a digit, or indexing the emptied string throws; trailing
        /// non-digits make uint.Parse throw.
        /// </summary>
        public static uint getRowNumber(String cellReference)
        {
	        while (!Char.IsDigit(cellReference[0]))
	        {
		        cellReference = cellReference.Substring(1);
	        }
	        return uint.Parse(cellReference);
        }
    }
}
