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
}
