using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the parameter tag: takes a report input parameter (or its default)
    /// into the slide's parameters and variables under the output name.
    /// </summary>
    public class ParameterTag : TagBase
    {
        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public ParameterTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            mandatoryParameters = new string[] { };
            mandatoryNonEmptyParameters = new string[] { "inputname" };
            optionalParameters = new string[] { "outputname", "defaultvalue", "datatype", "validation", "validationmessage" };
            optionalParametersDefaultValues = new string[] { null, null, null, null, "" };
        }

        /// <summary>
        /// Handle the actual parameter tag implementation
        /// </summary>
        public override void processTag()
        {
            try
            {
                string inputName = getParameterAsString("inputname").Trim();
                string outputName = getParameterAsString("outputname");
                object defaultValue = getParameterAsObject("defaultvalue");
                string dataType = getParameterAsString("datatype");
                string validation = getParameterAsString("validation");
                string validationMessage = getParameterAsString("validationmessage");

                outputName = (outputName == null ? inputName : outputName.Trim());
                if (outputName == "")
                {
                    throw new Exception("Ouputname must not be empty");
                }
                if (inputName.Contains(" "))
                {
                    throw new Exception("Parameter \"" + inputName + "\" must not contains spaces");
                }
                if (outputName.Contains(" "))
                {
                    throw new Exception("Parameter \"" + outputName + "\" must not contains spaces");
                }
                if (!slide.inputParameters.ContainsKey(inputName) && defaultValue == null)
                {
                    throw new Exception("Parameter \"" + inputName + "\" is not provided to the report");
                }
                if (slide.parametersAndVariables.ContainsKey(outputName))
                {
                    throw new Exception("Found two parameters with a same name \"" + outputName + "\"");
                }

                object value = slide.inputParameters.ContainsKey(inputName) ? slide.inputParameters[inputName] : defaultValue;
                value = QPRWSECommonFunctions.convertToType(value, dataType);

                if (validation != null)
                {
                    // The validation expression sees the value as "value" and the parameters and
                    // variables defined so far.
                    Dictionary<string, object> validationArguments = new Dictionary<string, object>();
                    validationArguments.Add("value", value);
                    foreach (string key in slide.parametersAndVariables.Keys.Where(k => k != "value"))
                    {
                        validationArguments.Add(key, slide.parametersAndVariables[key]);
                    }
                    if (!context.getExpressionEngine().evaluateExpression<bool>(validation, validationArguments))
                    {
                        throw new Exception("Parameter \"" + outputName + "\" value is not valid. " + validationMessage);
                    }
                }
                slide.parametersAndVariables.Add(outputName, value);

                removeTag();
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
        }
    }
}
