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
