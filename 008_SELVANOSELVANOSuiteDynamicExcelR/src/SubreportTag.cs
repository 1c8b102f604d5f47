using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using OpenXmlPowerTools;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SELVANO.SELVANOSuite.DynamicExcelReports
{
    /// <summary>
    /// SubreportTag class used to process SUBREPORT tag.
    /// </summary>
    public class SubreportTag : TagBase
    {
        /// <summary>
        /// SubreportTag constructor, sets parameters and its requirements and default values, also its default values.
        /// </summary>
        /// <param name="worksheet">worksheet comes from the 'TagBase class.</param>
        /// <param name="context">context comes from the 'TagBase class.</param>
        public SubreportTag(WorkSheet worksheet, DynamicExcelReportsContext context) :
                 base(worksheet, context)
        {
            //mandatory parameters (must appear)
            //can be of a composite form "pname1=cname1|pname2=cname2"
            mandatoryParameters = new string[] { };

            //mandatory nonempty parameters (must appear and value cannot be empty)
            mandatoryNonEmptyParameters = new string[] { "sheet"};


            //optional parameters with their default values
            //(if parameter has no default value then use null
            optionalParameters = new string[] { "passallparameters", VISIBLE_PARAMETER };
            // By default only the extra attributes on the tag itself are passed to the sub-report,
            // not the sheet's parameters and variables.
            optionalParametersDefaultValues = new string[] { "false", "true" };
        }

        /// <summary>
        /// This method processes the SUBREPORT tag.
        /// </summary>
        public override void processTag()
        {
            try
            {

                //get attributes
                string subSheet = getParameterAsString("sheet");
                bool passAllParameters = getParameterAsBoolean("passallparameters");



                // The sheet is looked up by exact, case-sensitive name among the workbook's
                // sheets.
                if (subSheet == null || this.worksheet.excelWorkbook.document.WorkbookPart.Workbook.Descendants<Sheet>().Where(s => (string)s.Name == subSheet).Count()==0)
                {
                    throw(new Exception("Worksheet \""+subSheet+"\" was not found."));
                }
                // The sheet name is recorded on the parent workbook before it is expanded.
                this.worksheet.excelWorkbook.subWorksheets.Add(subSheet);

                //get information about the place where to subreport will be added
                uint rowNumber = this.rowNumber;
                // The sub-report's top-left cell is the tag's own cell.
                uint colNumber = (uint)WorksheetAccessor.GetColumnNumber(cell.CellReference);


                //collect input parameters for the subworksheet
                Dictionary<String, object> inputParameters = new Dictionary<string, object>();
                // Every tag attribute that is not one of this tag's known parameter names becomes
                // an input parameter of the sub-report. For example, sheet="Detail" id="7" passes
                // only id.
                foreach (String key in parameters.Keys)
                {
                    //ignore those parameters which have a significance
                    if (Array.IndexOf(mandatoryParameters, key) == -1 &&
                        Array.IndexOf(mandatoryNonEmptyParameters, key) == -1 &&
                        Array.IndexOf(optionalParameters, key) == -1)
                    {
                        inputParameters.Add(key, parameters[key]);
                    }
                }
                if (passAllParameters)
                {
                    foreach (String key in this.worksheet.sheetParametersAndVariables.Keys)
                    {
                        // Attributes given explicitly on the tag take precedence over sheet
                        // parameters and variables with the same name.
                        if (!inputParameters.ContainsKey(key))
                        {
                            inputParameters.Add(key, this.worksheet.sheetParametersAndVariables[key]);
                        }
                    }
                }


                //process subworksheet
                ExcelWorkbook sub_ewb = new ExcelWorkbook(this.worksheet.excelWorkbook.reportPath, null, inputParameters, this.context,subSheet);
                WorkSheet subws= sub_ewb.getWorksheet(subSheet);

                // Rows below the tag are moved down by the sub-report's last row number minus one,
                // because the tag row itself is reused as the sub-report's first row. For example,
                // a tag on row 5 with a 4-row sub-report moves row 6 and below down by 3, leaving
                // rows 5 to 8 for the sub-report.
                this.worksheet.moveRangeInWorksheet(rowNumber + 1, colNumber, this.worksheet.getLastRowNumber(), colNumber + this.worksheet.getLastColumnNumber(0), (int)(subws.getLastRowNumber()-1), 0);

                // The tag row is cleared before copying, so no tag text remains under the copied
                // contents.
                this.worksheet.clearRange(rowNumber, colNumber, rowNumber, colNumber + this.worksheet.getLastColumnNumber(0));

                this.worksheet.copyWorksheetContentsBetweenWorkbooks(rowNumber,colNumber, subws);
                // The sub-workbook is disposed only after its contents have been copied into this
                // sheet.
                sub_ewb.Dispose();

            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }

        }


        /// <summary>
        /// This method sets the contents to "invisible".
        /// </summary>
        public override void setInvisible()
        {
            setContents("", false);
        }
    }
}
