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
    /// ReportSettings class used to the process REPORTSETTINGS tag.
    /// This tag tag can only appear once, it contains specific information about the parameters and its requirements.
    /// </summary>
    public class ReportsettingsTag : TagBase
    {
        /// <summary>
        ///ReportsettingsTag constructor, sets parameters and its requirements and its default values.
        /// </summary>
        /// <param name="worksheet">worksheet comes from the 'TagBase class.</param>
        /// <param name="context">context comes from the 'TagBase class.</param>
        public ReportsettingsTag(WorkSheet worksheet, DynamicExcelReportsContext context) :
                 base(worksheet, context)
        {
            //mandatory parameters (must appear)
            //can be of a composite form "pname1=cname1|pname2=cname2"
            mandatoryParameters = new string[] {};

            //mandatory nonempty parameters (must appear and value cannot be empty)
            mandatoryNonEmptyParameters = new string[] { };

            //optional parameters with their default values
            //(if parameter has no default value then use null
            optionalParameters = new string[] { "name", "dateformat", "contentdispositiontype", "validate" };
            // These defaults apply when the tag omits the attribute: dates as yyyy-MM-dd, content
            // disposition "attachment", and validation off.
            optionalParametersDefaultValues = new string[] { null, "yyyy-MM-dd", "attachment", "false" };
        }

        /// <summary>
        /// This method processes the REPORTSETTINGS tag.
        /// </summary>
        public override void processTag()
        {
            try
            {

                //get attributes
                string name = getParameterAsString("name");
                string dateFormat = getParameterAsString("dateformat");
                string contentDispositionType = getParameterAsString("contentdispositiontype");
                bool validate = getParameterAsBoolean("validate");


                //check that this tag appers not more than once in the file
                if (worksheet.excelWorkbook.reportSettingsTagProcessed)
                {
                    // The flag lives on the workbook, so a second REPORTSETTINGS tag on any sheet
                    // processed with the same workbook is rejected.
                    throw(new Exception("Reportsettings tag illegally appears at least two times in the Excel file"));
                }
                // The flag is set before the remaining checks, so even a tag that then fails
                // counts as the one allowed occurrence.
                worksheet.excelWorkbook.reportSettingsTagProcessed = true;

                //if the name is given then name cannot be empty
                if (name != null && name.Length == 0)
                {
                    throw(new Exception("Report name is defined and it's empty"));
                }

                // The value is checked case-insensitively, but it is stored with its original
                // casing.
                if (contentDispositionType.ToLower() !="inline" && contentDispositionType.ToLower() !="attachment")
                {
                    throw(new Exception("contentdispositiontype must either be \"attachment\" or \"inline\""));
                }

                // The name is used with invalid file-name characters removed, so the stored report
                // name can differ from the tag text.
                if (name != null) worksheet.excelWorkbook.reportName = QPRWSECommonFunctions.removeInvalidFileNameChars(name);
                worksheet.excelWorkbook.dateFormat = dateFormat;
                worksheet.excelWorkbook.contentDispositionType = contentDispositionType;
                worksheet.excelWorkbook.validate = validate;

                //remove tag from the file
                setContents("", true);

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
