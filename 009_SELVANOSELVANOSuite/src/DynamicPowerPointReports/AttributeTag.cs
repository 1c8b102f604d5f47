using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANOWebServices = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the attribute tag
    /// </summary>
    public class AttributeTag : TagBase
    {
        /// <summary>
        /// The web service attribute separator which is ","
        /// </summary>
        public static string[] WEB_SERVICE_SEPARATOR = new string[] { "," };

        /// <summary>
        /// List of characters that separate values in input
        /// </summary>
        public static char[] INPUT_SEPARATOR = new char[] { ',' };

        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public AttributeTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            //Required attributes
            mandatoryParameters = new string[] { };
            // "attribute" must exist and evaluate to a non-empty value; "object" and the rest may
            // be absent.
            mandatoryNonEmptyParameters = new string[] { "attribute" };

            //Optional attributes and their default values
            optionalParameters = new string[] { "object", "options", "expression", "followrelations", "separator", "sortby", VISIBLE_PARAMETER };
            // Defaults follow optionalParameters by position: separator defaults to CRLF, sortby
            // to "name", visible to "true".
            optionalParametersDefaultValues = new string[] { null, "", null, null, "\r\n", "name", "true" };

            //Parameters that are evaluated after the tag have been contents added - usually because they generate subtags
            postProcessingParameters = new string[] { "expression" };
        }

        /// <summary>
        /// Writes the attribute values of the objects (or of the objects reached by following the
        /// relations), joined by the separator, into the tag's text; each CRLF starts a new line.
        /// </summary>
        public override void processTag()
        {
            try
            {
                string objectIds = getParameterAsString("object");
                string attribute = getParameterAsString("attribute");
                string options = getParameterAsString("options");
                string expression = getParameterAsString("expression");
                string followRelations = getParameterAsString("followrelations");
                string separator = getParameterAsString("separator");
                string sortBy = getParameterAsString("sortby");

                // Without an object the tag is left empty.
                if (string.IsNullOrEmpty(objectIds))
                {
                    return;
                }

                object result;
                // A single object with no relations uses a direct attribute call; the expression
                // sees the value as "value" and the slide's parameters and variables.
                if (string.IsNullOrEmpty(followRelations) && !objectIds.Contains(","))
                {
                    result = context.getWebServicesClient().getAttributeAsString(objectIds, attribute, options);
                    if (!string.IsNullOrEmpty(expression))
                    {
                        Dictionary<string, object> arguments = new Dictionary<string, object>();
                        arguments.Add("value", result);
                        foreach (string key in slide.parametersAndVariables.Keys.Where(k => k != "value"))
                        {
                            arguments.Add(key, slide.parametersAndVariables[key]);
                        }
                        result = context.getExpressionEngine().evaluateExpression<object>(expression, arguments);
                    }
                }
                else
                {
                    IEnumerable<string> objects = objectIds.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    if (!string.IsNullOrEmpty(followRelations))
                    {
                        // Each relation is one step: the objects found replace the current ones.
                        HashSet<string> current = new HashSet<string>(objectIds.Split(INPUT_SEPARATOR));
                        foreach (string relation in followRelations.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries))
                        {
                            HashSet<string> related = new HashSet<string>();
                            foreach (string value in firstValues(context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], current) + "]",
                                "", sortBy, "related(relation=\"" + relation + "\")", options)))
                            {
                                related.UnionWith(value.Split(WEB_SERVICE_SEPARATOR, StringSplitOptions.RemoveEmptyEntries));
                            }
                            current = related;
                        }
                        objects = current;
                    }

                    List<string> values = new List<string>();
                    foreach (string fetched in firstValues(context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], objects) + "]", "", sortBy, attribute, options)))
                    {
                        string value = fetched;
                        if (!string.IsNullOrEmpty(expression))
                        {
                            expressionArguments["value"] = value;
                            value = Convert.ToString(context.getExpressionEngine().evaluateExpression<object>(expression, expressionArguments), CultureInfo.InvariantCulture);
                        }
                        if (!string.IsNullOrEmpty(value))
                        {
                            values.Add(value);
                        }
                    }
                    result = string.Join(separator, values);
                }

                // Lines after the first go after a break in new runs, as in the expression tag.
                string[] lines = QPRWSECommonFunctions.convertObjectToString(result, slide.report.dateFormat).Split(new string[] { "\r\n" }, StringSplitOptions.None);
                textElement.Text = lines[0];
                DocumentFormat.OpenXml.OpenXmlElement previous = textElement.Parent;
                for (int i = 1; i < lines.Length; i++)
                {
                    DocumentFormat.OpenXml.Drawing.Break brElement = new DocumentFormat.OpenXml.Drawing.Break();
                    previous.InsertAfterSelf(brElement);
                    previous = brElement.InsertAfterSelf(new DocumentFormat.OpenXml.Drawing.Run(new DocumentFormat.OpenXml.Drawing.Text(QPRWSECommonFunctions.removeInvalidXMLChars(lines[i]))));
                }
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", this.tagContents, e);
            }
        }

        /// <summary>
        /// The non-empty first values of the query's result objects, in the order returned.
        /// </summary>
        private static IEnumerable<string> firstValues(SELVANOWebServices.ResultSet resultSet)
        {
            if (resultSet == null || resultSet.ChildElements == null)
            {
                return new string[0];
            }
            return resultSet.ChildElements.Where(e => e.ChildElements != null && e.ChildElements.Length > 0)
                .Select(e => ((SELVANOWebServices.ValueElement)e.ChildElements[0]).Value)
                .Where(v => v != "");
        }
    }
}
