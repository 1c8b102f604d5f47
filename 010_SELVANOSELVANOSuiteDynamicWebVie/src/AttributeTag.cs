/*
 * Resolves one attribute of one or more objects through the web services client and writes the
 * resulting text in place of the tag. A single id with no followrelations is fetched directly and
 * may be passed through an expression that gets its own fresh set of variables. Otherwise the ids
 * can first be replaced by walking a chain of relations, one query per relation. The attribute is
 * then queried for the whole id set, and the values are joined with the separator. Both paths end
 * in setContents, and any failure is rethrown as a ContextException carrying the tag text.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANOWebServices = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{
    
    public class AttributeTag : TagBase
    {

        /// <summary>
        /// The string separator joins ids into the bracketed list sent to queryObjects and splits
        /// ids returned inside a result value. The char separator splits the tag's own
        /// comma-separated object and followrelations input.
        /// </summary>
        public static readonly string[] WEB_SERVICE_SEPARATOR = new string[] { "," };
        public static readonly char[] INPUT_SEPARATOR = new char[] { ',' };

        /// <summary>
        /// Only attribute is required, and it must be non-empty. Defaults pair with
        /// optionalParameters by position, so separator defaults to "&lt;br /&gt;", sortby to
        /// "name" and options to "". Listing expression for post-processing keeps
        /// preEvaluateParameters from evaluating it up front.
        /// </summary>
        public AttributeTag(TemplateFile template) : base(template) {

            mandatoryParameters = new string[] { };
            mandatoryNonEmptyParameters = new string[] { "attribute" };
            optionalParameters = new string[] { "object", "options", "expression", "followrelations", "separator", "sortby", VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { null, "", null, null, "<br />", "name", "true" };
            postProcessingParameters = new string[] { "expression" };
        }

        public override void processTag()
        {
            try {
                string objectIds = getParameterAsString("object");
                string objectAttribute = getParameterAsString("attribute");
                string options = getParameterAsString("options");
                string expression = getParameterAsString("expression");
                string followRelations = getParameterAsString("followrelations");
                string separator = getParameterAsString("separator");
                string sortBy = getParameterAsString("sortby");

                // With no object id the output is empty and the web services client is not called.
                if (objectIds == null || objectIds == "")
                {
                    setContents("");
                    return;
                }

                string result = "";

                // The single-object path is chosen only when followrelations is empty and the raw
                // object text has no comma. For example "42" comes here, while "42,43" or "42,"
                // take the list path.
                if ((followRelations == null || followRelations == "") && !objectIds.Contains(","))
                {

                    result = template.context.getWebServicesClient().getAttributeAsString(
                        objectIds,
                        objectAttribute,
                        options);
                    if (expression != null && expression != "")
                    {

                        // value is inserted first, so a template variable with the same name
                        // cannot replace the fetched attribute. The rest of the template's
                        // variables are then copied in.
                        Dictionary<string, object> data = new Dictionary<string, object>();
                        data.Add("value", result);
                        foreach (string key in template.parametersAndVariables.Keys)
                        {
                            if (!data.Keys.Contains(key))
                            {
                                data.Add(key, template.parametersAndVariables[key]);
                            }
                        }
                        
                        object expressionResult = template.context.getExpressionEngine().evaluateExpression<object>(expression, data);
                        if (expressionResult == null)
                        {
                            result = "";
                        }
                        else if (expressionResult is DateTime)
                        {
                            DateTime dateResult = (DateTime)expressionResult;
                            // Dates returned by the expression are shifted to local time before
                            // being formatted with the template's date format.
                            dateResult = dateResult.ToLocalTime();
                            result = dateResult.ToString(template.dateFormat);
                        }
                        else if (expressionResult is string)
                        {
                            result = (string)expressionResult;
                        }
                        else
                        {
                            // Invariant culture keeps number text independent of the server
                            // culture, so 1.5 always renders as "1.5".
                            result = Convert.ToString(expressionResult, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
                else
                {
                    string[] objectIdArray = null;
                    if (followRelations != null && followRelations != "")
                    {
                        // Each relation name runs one query over the current id set, and the ids
                        // found in the results become the next set. For object "1,2" and
                        // followrelations "a,b", relation a is queried on [1,2], then b on the ids
                        // a produced, and the attribute is read from b's ids.
                        string[] relations = followRelations.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                        HashSet<string> currentObjectIds = new HashSet<string>();
                        currentObjectIds = new HashSet<string>(objectIds.Split(INPUT_SEPARATOR));
                        // Because the next set starts as the input ids, a followrelations value
                        // with no names left after splitting, such as ",", reads the attribute of
                        // the original objects.
                        HashSet<string> nextObjectIds = currentObjectIds;
                        foreach (string relation in relations)
                        {
                            nextObjectIds = new HashSet<string>();
                            string[] currentObjectIdArray = new string[currentObjectIds.Count];
                            currentObjectIds.CopyTo(currentObjectIdArray);
                            // The ids are sent as a bracketed comma list with empty criteria. The
                            // related(...) call takes the place of the attribute list, so the
                            // first value of each result holds the related ids.
                            SELVANOWebServices.ResultSet relatedResultSet = template.context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], currentObjectIdArray) + "]", "", sortBy,
                                "related(relation=\"" + relation + "\")"
                                , options);
                            for (int i = 0; relatedResultSet != null && relatedResultSet.ChildElements != null && i < relatedResultSet.ChildElements.Length; i++)
                            {
                                // A result with no child elements or an empty first value adds
                                // nothing. The first child is read as a ValueElement.
                                if (relatedResultSet.ChildElements[i].ChildElements != null && relatedResultSet.ChildElements[i].ChildElements.Length > 0 && ((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)relatedResultSet.ChildElements[i]).ChildElements[0]).Value != "")
                                {
                                    foreach (string id in ((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)relatedResultSet.ChildElements[i]).ChildElements[0]).Value.Split(WEB_SERVICE_SEPARATOR, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        // The HashSet drops ids that are reached through more than
                                        // one object.
                                        nextObjectIds.Add(id);
                                    }
                                }
                            }
                            currentObjectIds = nextObjectIds;
                        }
                        objectIdArray = new string[nextObjectIds.Count];
                        nextObjectIds.CopyTo(objectIdArray);
                    }
                    else
                    {
                        objectIdArray = objectIds.Split(INPUT_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    }
                    // One query reads objectAttribute for every id at once and passes sortBy and
                    // options along.
                    SELVANOWebServices.ResultSet resultSet = template.context.getWebServicesClient().queryObjects("[" + string.Join(WEB_SERVICE_SEPARATOR[0], objectIdArray) + "]", "", sortBy, objectAttribute, options);
                    List<string> resultSeparate = new List<string>();
                    for (int i = 0; resultSet != null && resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++)
                    {
                        if (resultSet.ChildElements[i].ChildElements != null && resultSet.ChildElements[i].ChildElements.Length > 0 && ((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)resultSet.ChildElements[i]).ChildElements[0]).Value != "")
                        {
                            string value = ((SELVANOWebServices.ValueElement)((SELVANOWebServices.ResultObject)resultSet.ChildElements[i]).ChildElements[0]).Value;
                            if (expression != null && expression != "")
                            {
                                // This path reuses the shared expressionArguments from
                                // preEvaluateParameters, with value overwritten for each object.
                                // The result goes straight through Convert.ToString, so a DateTime
                                // is neither shifted to local time nor formatted with the
                                // template's date format as it is on the single-object path.
                                expressionArguments["value"] = value;
                                value = Convert.ToString(template.context.getExpressionEngine().evaluateExpression<object>(expression, expressionArguments), System.Globalization.CultureInfo.InvariantCulture);
                            }
                            // Values that are empty, before or after the expression, are left out,
                            // so the join below never puts two separators side by side.
                            if (value != null && value != "")
                            {
                                resultSeparate.Add(value);
                            }
                        }
                    }
                    // For the values "A" and "B" with the default separator, the output is "A<br
                    // />B". With no values the output is an empty string.
                    result = string.Join(separator, resultSeparate);
                }

                // setContents reads the length of its argument, so a null from the attribute fetch
                // is turned into empty text first.
                if (result == null)
                {
                    result = "";
                }

                setContents(result);
            } catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
        }

    }
}
