/*
 * Replaces the tag with the text of its value parameter. Null gives empty text, a DateTime is
 * formatted with the template's date format, a string passes through unchanged, and anything else
 * is converted with the invariant culture.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Globalization;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    public class ExpressionTag : TagBase {
        public ExpressionTag(TemplateFile template) : base(template) {
            // value must be present, but it may evaluate to empty or null.
            mandatoryParameters = new string[] { "value" };
            mandatoryNonEmptyParameters = new string[] { };
            optionalParameters = new string[] { VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { "true" };

        }

        public override void processTag()
        {
            try
            {
                object value = getParameterAsObject("value");
                string result = null;
                if (value == null)
                {
                    result = "";
                }
                else if (value is DateTime)
                {
                    // The date is formatted as it is, without the local-time shift that
                    // AttributeTag applies to expression results.
                    result = ((DateTime)value).ToString(template.dateFormat);
                }
                else if (value is string)
                {
                    result = (string)value;
                }
                else
                {
                    result = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                }
                setContents(result);
            } catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }

        }
    }
}
