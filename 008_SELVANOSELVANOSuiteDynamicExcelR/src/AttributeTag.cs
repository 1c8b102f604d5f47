/*
 * Fills a worksheet cell or comment with attribute values that it fetches through the web services
 * client. The constructor declares the parameters the base class accepts and their defaults.
 * processTag then reads those parameters and takes one of two paths. For a single object it
 * fetches the attribute directly. Otherwise it queries a set of objects, optionally first walking
 * named relations hop by hop, and joins the non-empty values. An optional expression transforms
 * each value. The result goes through setContents and setCellStyle, and any failure is rethrown as
 * a ContextException carrying tagContents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Globalization;
using DocumentFormat.OpenXml;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANOWebServices = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.DynamicExcelReports{
    /// <summary>
    /// Class for representing a tag placed in the attribute cells (or comments) and processing it.
    /// </summary>
    public class AttributeTag :
        TagBase {

        /// <summary>
        /// Separator which is accepted in web service calls.
        /// </summary>
        public static readonly string[] WEB_SERVICE_SEPARATOR = new string[] { "," };

        /// <summary>
        ///  The objects prameter allows multiple separator characters.
        /// </summary>
        public static readonly char[] INPUT_SEPARATOR = new char[] { ',' };

        /// <summary>
        /// A constructor for the attribute tag.
        /// </summary>
        /// <param name="worksheet">The worksheet containing the tag.</param>
        /// <param name="context">The dynamic report context.</param>
        public AttributeTag(WorkSheet worksheet, DynamicExcelReportsContext context)
            : base(worksheet, context)
        {
            this.mandatoryParameters = new string[] { };
            // A present but null or empty "attribute" fails in getParameterAsObject. An absent one
            // also throws, because it is neither mandatory nor optional.
            this.mandatoryNonEmptyParameters = new string[] { "attribute" };
            this.optionalParameters = new string[] { "object", "options", "expression", "followrelations", "separator",
                "sortby", VISIBLE_PARAMETER, STYLE_PARAMETER };
            // Matched to optionalParameters by index, so both arrays must keep the same order and
            // length (eight each). For example, separator defaults to "\r\n", sortby to "name" and
            // visible to "true".
            this.optionalParametersDefaultValues = new string[] { null, "", null, null, "\r\n", "name", "true", null };

            // Listed here so that preEvaluateParameters does not evaluate an expression-valued
            // "expression" in advance.
            this.postProcessingParameters = new string[] { "expression" };
        }

        /// <summary>
        /// Processes this attribute tag.
        /// </summary>
        public override void processTag()
        {
            try
            {
                string objectName = this.getParameterAsString("object");
                string attributeName = this.getParameterAsString("attribute");
                string options = this.getParameterAsString("options");
                string expression = this.getParameterAsString("expression");
                string followRelations = this.getParameterAsString("followrelations");
                string separator = this.getParameterAsString("separator");
                string sortBy = this.getParameterAsString("sortby");
                // With no object the tag is blanked, but a requested style is still applied.
                if (objectName == null || objectName == "")
                {
                    this.setContents("", false);
                    this.setCellStyle();
                    return;
                }
                object result = null;
                // A single name such as "A" with no relations takes the direct lookup. "A,B", or
                // any followrelations value, goes through queries instead.
                if (string.IsNullOrEmpty(followRelations) && !objectName.Contains(","))
                {  
                    result = context.getWebServicesClient().getAttributeAsString(objectName, attributeName, options);
                    if (expression != null && expression != "")
                    {
                        // "value" is added first, so a sheet variable with the same name cannot
                        // override it. This path can yield a non-string object, which lets
                        // setContents choose a typed cell.
                        Dictionary<string, object> innerExpressionArguments = new Dictionary<string, object>();
                        innerExpressionArguments.Add("value", result);
                        foreach (string variableName in worksheet.sheetParametersAndVariables.Keys)
                        {
                            if (!innerExpressionArguments.Keys.Contains(variableName))
                            {
                                innerExpressionArguments.Add(variableName, worksheet.sheetParametersAndVariables[variableName]);
                            }
                        }
                        result = context.getExpressionEngine().evaluateExpression<object>(expression, innerExpressionArguments);
                    }
                }
                else
                {
                    string[] objectNames;
                    if (!string.IsNullOrEmpty(followRelations))
                    {
                        // Each hop replaces the object set with the objects related to it. For
                        // object "A" and followrelations "r1,r2", [A] is queried with r1 (say
                        // giving "B,C"), then [B,C] with r2. If every entry is empty, no hop runs
                        // and the original names are used.
                        var relations = followRelations.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                        // The HashSet drops duplicate names before the first query.
                        HashSet<string> currentObjects = new HashSet<string>(objectName.Split(INPUT_SEPARATOR));
                        HashSet<string> relatedObjects = currentObjects;
                        foreach (string relation in relations)
                        {
                            relatedObjects = new HashSet<string>();
                            // Object names are sent as a bracketed comma list, for example
                            // "[B,C]".
                            var relationResultSet = context.getWebServicesClient().queryObjects("[" + String.Join(WEB_SERVICE_SEPARATOR[0], currentObjects) + "]",
                                "", sortBy, "related(relation=\"" + relation + "\")", options);
                            // A null result set or missing children just yields no related objects
                            // rather than failing.
                            for (int elementRow = 0; relationResultSet != null && relationResultSet.ChildElements != null && elementRow < relationResultSet.ChildElements.Length; elementRow++)
                            {
                                if (relationResultSet.ChildElements[elementRow].ChildElements != null && relationResultSet.ChildElements[elementRow].ChildElements.Length > 0)
                                {
                                    // Only the first child of each result object is read. Its
                                    // value may itself be a comma list of several objects.
                                    var relatedValue = ((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)relationResultSet.ChildElements[elementRow]).ChildElements[0]).Value;
                                    if (relatedValue != "")
                                    {
                                        foreach (string relatedObject in relatedValue.Split(WEB_SERVICE_SEPARATOR, StringSplitOptions.RemoveEmptyEntries))
                                        {
                                            relatedObjects.Add(relatedObject);
                                        }
                                    }
                                }
                            }
                            currentObjects = relatedObjects;
                        }
                        objectNames = relatedObjects.ToArray();
                    }
                    else
                    {
                        // Empty entries are dropped, so "A,,B" queries only A and B.
                        objectNames = objectName.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    }

                    // This second query asks for the attribute itself, sorted by sortby.
                    var resultSet = context.getWebServicesClient().queryObjects("[" + String.Join(WEB_SERVICE_SEPARATOR[0], objectNames) + "]",
                        "", sortBy, attributeName, options);
                    List<string> values = new List<string>();
                    for (int elementRow = 0; resultSet != null && resultSet.ChildElements != null && elementRow < resultSet.ChildElements.Length; elementRow++)
                    {
                        if (resultSet.ChildElements[elementRow].ChildElements != null && resultSet.ChildElements[elementRow].ChildElements.Length > 0)
                        {
                            if (((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)resultSet.ChildElements[elementRow]).ChildElements[0]).Value != "")
                            {
                                var value = ((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)resultSet.ChildElements[elementRow]).ChildElements[0]).Value;
                                
                                if (expression != null && expression != "")
                                {
                                    // This writes into the shared expressionArguments dictionary
                                    // built by preEvaluateParameters, overwriting "value" for
                                    // every row. The result is turned back into an
                                    // invariant-culture string.
                                    expressionArguments["value"] = value;
                                    value = Convert.ToString(context.getExpressionEngine().evaluateExpression<object>(expression, expressionArguments), CultureInfo.InvariantCulture);
                                }

                                // Empty raw values are skipped earlier, and expression results
                                // that are null or empty are dropped here, so neither leaves an
                                // empty slot between separators.
                                if (value != null && value!="")
                                {
                                    values.Add(value);
                                }
                            }
                        }
                    }
                    // The values ["x","y"] with the default separator give "x\r\ny". An empty list
                    // gives "".
                    result = String.Join(separator, values);
                }

                this.setContents(result, false);
                this.setCellStyle();
            }
            catch (Exception e)
            {
                // The original exception stays as the inner exception.
                throw new ContextException(null, "Tag", this.tagContents, e);
            }
        }

        /// <summary>
        /// Sets a tag invisible.
        /// </summary>
        public override void setInvisible()
        {
            // Called by setVisibility when "visible" is false. It blanks the tag's part of the
            // cell or comment and leaves the rest intact.
            this.setContents("", false);
        }
    }
}
