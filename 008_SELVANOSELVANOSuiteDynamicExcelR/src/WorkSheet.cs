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
    /// ParameterTag class used to process PARAMETER tag.
    /// It contains specific information about the parameters and its requirements.
    /// </summary>
    public class ParameterTag :TagBase
    {
        /// <summary>
        /// ParameterTag constructor, sets parameters and its requirements, also its default values.
        /// </summary>
        /// <param name="worksheet">worksheet comes from the 'TagBase class.</param>
        /// <param name="context">context comes from the 'TagBase class.</param>
        public ParameterTag(WorkSheet worksheet, DynamicExcelReportsContext context) :
                 base(worksheet, context)
        {
            //mandatory parameters (must appear)
            //can be of a composite form "pname1=cname1|pname2=cname2"
            mandatoryParameters = new string[] { };


            //mandatory nonempty parameters (must appear and value cannot be empty)
            mandatoryNonEmptyParameters = new string[] { "inputname"};


            //optional parameters with their default values
            //(if parameter has no default value then use null
            optionalParameters = new string[] { "outputname", "defaultvalue", "datatype", "validation", "validationmessage" };
            // Only validationmessage defaults to an empty string, so it can be appended to the
            // error text without printing "null".
            optionalParametersDefaultValues = new string[] { null, null, null, null, "" };
        }

        /// <summary>
        /// This method processes the PARAMETER tag.
        /// </summary>
        public override void processTag()
        {
            try
            {
                //get attributes
                string inputName = getParameterAsString("inputname");
                // outputName falls back to inputName before trimming, so both go through the same
                // trim and space checks below.
                string outputName = getParameterAsString("outputname");
                object defaultValue = getParameterAsObject("defaultvalue");
                string dataType = getParameterAsString("datatype");
                string validation = getParameterAsString("validation");
                string validationMessage = getParameterAsString("validationmessage");

                if (outputName == null)
                {
                    outputName = inputName;
                }
                if (inputName != null) inputName = inputName.Trim();
                if (outputName != null) outputName = outputName.Trim();

                if (String.IsNullOrEmpty(inputName))
                {
                    throw(new Exception("Inputname must not be empty"));
                }
                if (String.IsNullOrEmpty(outputName))
                {
                    throw (new Exception("Ouputname must not be empty"));
                }
                // Names are checked after trimming, so surrounding spaces are allowed but inner
                // spaces are rejected.
                if (inputName.Contains(" "))
                {
                    throw (new Exception("Parameter \"" + inputName + "\" must not contains spaces"));
                }
                if (outputName.Contains(" "))
                {
                    throw (new Exception("Parameter \"" + outputName + "\" must not contains spaces"));
                }


                //check that the given input parameter is passed to the report
                if (!worksheet.sheetInputParameters.ContainsKey(inputName) && defaultValue==null)
                {
                    // A missing input is only an error when no defaultvalue is given. An
                    // empty-string default is not null and so still passes this check.
                    throw(new Exception("Parameter \"" + inputName + "\" is not provided to the report"));
                }


                //check that there is not already such a variable name (cannot be both a parameter and a variable)
                if (worksheet.sheetParametersAndVariables.ContainsKey(outputName))
                {
                    // Parameters and variables share one namespace. Registering the same
                    // outputName twice, or a name a VARIABLE tag already used, is rejected.
                    throw(new Exception("Found two parameters with a same name \"" + outputName + "\""));
                }

                //set parameter value
                object value = null;
                // A value passed to the report always wins over defaultvalue. The default is used
                // only when the input name is absent.
                if (worksheet.sheetInputParameters.ContainsKey(inputName))
                {
                    value = worksheet.sheetInputParameters[inputName];
                }
                else
                {
                    value = defaultValue;
                }

                //convert parameter to the given type
                value = QPRWSECommonFunctions.convertToType(value, dataType);

                //check validation if needed
                if (validation != null)
                {
                    // The validation expression sees the converted value as "value", plus every
                    // parameter and variable defined so far. Because "value" is added first, an
                    // existing parameter or variable also named "value" is hidden from the
                    // expression.
                    Dictionary<string, object> expressionParameters = new Dictionary<string, object>();
                    expressionParameters.Add("value", value);
                    foreach (String key in worksheet.sheetParametersAndVariables.Keys)
                    {
                        if (!expressionParameters.Keys.Contains(key))
                        {
                            expressionParameters.Add(key, worksheet.sheetParametersAndVariables[key]); 
                        }
                    }
                    if (!context.getExpressionEngine().evaluateExpression<bool>(validation, expressionParameters))
                    {
                        throw new Exception("Parameter \"" + outputName + "\" value is not valid. " + validationMessage);
                    }
                }
                // The value is stored only after conversion and validation succeed, so a failed
                // parameter leaves no entry behind.
                worksheet.sheetParametersAndVariables.Add(outputName, value);


                //remove tag from the file
                setContents("", true);

            }
            catch (Exception e)
            {
                // Any failure is rethrown wrapped with the tag text, so the error can be traced to
                // the cell that caused it.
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
                if (worksheet.excelWorkbook.reportSettingsTabProcessed)
                {
                    // The flag lives on the workbook, so a second REPORTSETTINGS tag on any sheet
                    // processed with the same workbook is rejected.
                    throw(new Exception("Reportsettings tag illegally appears at least two times in the Excel file"));
                }
                // The flag is set before the remaining checks, so even a tag that then fails
                // counts as the one allowed occurrence.
                worksheet.excelWorkbook.reportSettingsTabProcessed = true;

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
                if (subSheet == null || ((Workbook)(this.worksheet.excelWorkbook.document.WorkbookPart.Workbook)).Descendants<Sheet>().Where(s => (string)s.Name == subSheet).Count()==0)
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

    /// <summary>
    /// VariableTag class is used to process VARIABLE tag.
    /// </summary>
    public class VariableTag : TagBase
    {
        /// <summary>
        /// VariableTag constructor.
        /// </summary>
        /// <param name="worksheet">WorkSheet object.</param>
        /// <param name="context">DynamicExcelReportsContext object.</param>
        public VariableTag(WorkSheet worksheet, DynamicExcelReportsContext context) :
                 base(worksheet, context)
        {
            //mandatory parameters (must appear)
            //can be of a composite form "pname1=cname1|pname2=cname2"
            mandatoryParameters = new string[] { "value"};


            //mandatory nonempty parameters (must appear and value cannot be empty)
            mandatoryNonEmptyParameters = new string[] {"name"};


            //optional parameters with their default values
            //(if parameter has no default value then use null
            optionalParameters = new string[] {};
            // optionalParameters is empty, so this default-value entry is never paired with any
            // parameter name.
            optionalParametersDefaultValues = new string[] {null};
        }

        /// <summary>
        /// VARIABLE tag processor, takes variable name and its value as a input.
        /// </summary>
        public override void processTag()
        {
            try
            {
                //get attributes
                string name = getParameterAsString("name");
                // value must appear but may be empty, unlike name.
                object value = getParameterAsObject("value");

                //check that there is not already such a parameter or variable name
                if (worksheet.sheetParametersAndVariables.ContainsKey(name))
                {
                    // The duplicate check covers earlier PARAMETER tags too, because both tags
                    // write into the same dictionary.
                    throw(new Exception("Report already contains a parameter or variable \"" + name + "\""));
                }


                //set variable value
                worksheet.sheetParametersAndVariables.Add(name, value);


                //remove tag from the file
                setContents("", true);

            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }

        }

        /// <summary>
        /// This method sets tag content to invisible state.
        /// </summary>
        public override void setInvisible()
        {
            setContents("", false);
        }
    }
}
