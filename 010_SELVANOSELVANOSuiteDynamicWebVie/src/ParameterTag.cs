/*
 * Tag that declares one input parameter of the enclosing template. It takes the caller's value for
 * inputname or falls back to defaultvalue, converts it to datatype, and can check it with a
 * boolean validation expression. It then stores the value in parametersAndVariables under
 * outputname and leaves no text behind. Any failure is wrapped in a ContextException that carries
 * the tag's source text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
	public class ParameterTag : TagBase
	{

		public ParameterTag(TemplateFile template) : base(template)
		{
			mandatoryParameters = new string[] { };
			mandatoryNonEmptyParameters = new string[] { "inputname" };
			optionalParameters = new string[] { "outputname", "defaultvalue", "datatype", "validation", "validationmessage" };
			// Defaults line up with optionalParameters by position, so validationmessage defaults
			// to an empty string and the rest to null.
			optionalParametersDefaultValues = new string[] { null, null, null, null, "" };
		}

		public override void processTag()
		{
			try
			{
				string inputname = getParameterAsString("inputname");
				string outputname = getParameterAsString("outputname");
				object defaultvalue = getParameterAsObject("defaultvalue");
				string datatype = getParameterAsString("datatype");
				string validation = getParameterAsString("validation");
				string validationmessage = getParameterAsString("validationmessage");
		
				// The fallback happens before trimming, so both names are trimmed alike.
				if (outputname == null)
				{
					outputname = inputname;
				}

				inputname = inputname.Trim();
				outputname = outputname.Trim();
				if (inputname.Contains(" "))
				{
					throw new Exception("Parameter \"" + inputname + "\" must not contains spaces");
				}
				if (outputname.Contains(" "))
				{
					throw new Exception("Parameter \"" + outputname + "\" must not contains spaces");
				}
				// A missing input is an error only when there is no defaultvalue; a key that is
				// present wins even if its value is null.
				if (!template.inputParameters.ContainsKey(inputname) && defaultvalue == null)
				{
					throw new Exception("Parameter \"" + inputname + "\" is not provided");
				}
				// Output names must be unique among the parameters and variables already declared,
				// since tags run in order.
				if (template.parametersAndVariables.ContainsKey(outputname))
				{
					throw new Exception("Found two parameters with a same name \"" + outputname + "\"");
				}

				object inputValue = null;
				if (template.inputParameters.ContainsKey(inputname))
				{
					inputValue = template.inputParameters[inputname];
				}
				else
				{
					inputValue = defaultvalue;
				}

				inputValue = WebServicesExtensions.QPRWSECommonFunctions.convertToType(inputValue, datatype);
				if (validation != null)
				{
					Dictionary<string, object> validationParameters = new Dictionary<string,object>();
					validationParameters.Add("value", inputValue);
					// The expression sees the checked value as "value" plus every earlier
					// parameter and variable; an existing one named "value" is skipped so it
					// cannot hide the checked value.
					foreach (string key in template.parametersAndVariables.Keys)
					{
						if (!validationParameters.Keys.Contains(key))
						{
							validationParameters.Add(key, template.parametersAndVariables[key]);
						}
					}
					if (!template.context.getExpressionEngine().evaluateExpression<bool>(validation, validationParameters))
					{
						throw new Exception("Parameter \"" + outputname + "\" value is not valid. " + validationmessage);
					}
				}
				template.parametersAndVariables.Add(outputname, inputValue);

				setContents("");
			}
			catch (Exception e)
			{
				throw new SELVANO.SELVANOSuite.WebServicesExtensions.ContextException(null, "Tag", tagContents, e);
			}
		}
	}
}
