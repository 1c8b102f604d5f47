/*
 * Repeats a child template once per item and concatenates the renderings in the tag's place. Items
 * come either from a web services query or from a list parameter of ids wrapped into a ResultSet,
 * so one loop handles both sources. For each item, the shared expressionArguments and
 * dataToPassToLoop are refilled with attribute values, loopindex, the tag's own parameters and the
 * loop parameter. An optional filter may then skip the item. Each kept item becomes a
 * TemplateFile, and its contents are read only after the optional sortvalue ordering.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANOWebServices = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using System.Globalization;

namespace SELVANO.SELVANOSuite.DynamicWebViews
{

    public class LoopTag : TagBase
    {

        /// <summary>
        /// Defaults line up with optionalParameters by position: attributes defaults to "id",
        /// criteria, sortby and options default to "", and the rest default to null. Neither query
        /// nor list is required here, but processTag needs one of them.
        /// </summary>
        public LoopTag(TemplateFile template) : base(template)
        {

            mandatoryParameters = new string[] { };
            mandatoryNonEmptyParameters = new string[] { };
            optionalParameters = new string[] { "loopparameter", "templatedata", "tpl", "tplexpression", "query", "criteria", "sortby", "attributes", "options", "filter", "sortvalue", "list", VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { null,            null,           null,  null,           null,    "",         "",       "id",         "",        null,     null,        null,   "true" };
            // Possibility of using loopqueryresultset would increase object-oriented programming flexibility
        }

        public override void processTag()
        {
            try
            {
                string tmpTemplateData = getParameterAsString("templatedata");
                string tmpTpl = getParameterAsString("tpl");
                string tmpTplExpression = getParameterAsString("tplexpression");
                string tmpLoopParameter = getParameterAsString("loopparameter");
                string tmpQuery = getParameterAsString("query");
                string tmpCriteria = getParameterAsString("criteria");
                string tmpSortBy = getParameterAsString("sortby");
                string tmpAttributes = getParameterAsString("attributes");
                string tmpOptions = getParameterAsString("options");
                string tmpFilter = getParameterAsString("filter");
                string tmpSortValue = getParameterAsString("sortvalue");
                object tmpList = getParameterAsObject("list");

                // At least one way of naming the child template is required. tpl is used over
                // tplexpression when both are set.
                if (string.IsNullOrEmpty(tmpTpl) && string.IsNullOrEmpty(tmpTplExpression) && string.IsNullOrEmpty(tmpTemplateData))
                {
                    throw new Exception("Either tpl, tplexpression or templatedata must be provided in loop tag");
                }
                if (tmpTpl != null)
                {
                    tmpTpl = tmpTpl.Trim();
                }
                if (tmpTplExpression != null)
                {
                    tmpTplExpression = tmpTplExpression.Trim();
                }

                SELVANOWebServices.ResultSet resultSet = null;
                // Only a null query selects the list path; a query given as empty text still goes
                // to queryObjects.
                if (tmpQuery == null)
                {
                    if (tmpList == null)
                    {
                        throw new Exception("Either parameters \"query\" or \"list\" need to be defined");
                    }
                    string[] ids = null;
                    if (!(tmpList is DataArray))
                    {
                        throw new Exception("\"list\" parameter must contain array type of data");
                    }
                    ids = new string[((DataArray)tmpList).count()];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Each list item becomes an id string through invariant-culture
                        // conversion, so the number 7 becomes "7".
                        ids[i] = Convert.ToString(((DataArray)tmpList).getItem(i), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // A list that holds just one empty string counts as empty, so nothing is
                    // rendered for it.
                    if (ids.Length == 1 && ids[0] == "")
                    {
                        ids = new string[0];
                    }
                    // The ResultObjects built here carry only an Id and no child elements. On this
                    // path the attribute variables therefore stay "", and only loopindex, the
                    // parameters and the loop parameter vary per item.
                    resultSet = new SELVANOWebServices.ResultSet();
                    resultSet.ChildElements = new SELVANOWebServices.GenericElement[ids.Length];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        SELVANOWebServices.ResultObject resultObject = new SELVANOWebServices.ResultObject();
                        resultObject.Id = ids[i];
                        resultSet.ChildElements[i] = resultObject;
                    }
                }
                else
                {
                    resultSet = template.context.getWebServicesClient().queryObjects(tmpQuery, tmpCriteria, tmpSortBy, tmpAttributes, tmpOptions);
                    // Handling empty result set within loop tag so null checking is skipped in the following code
                    if (resultSet == null || resultSet.TotalResultsReturned == 0 || resultSet.ChildElements == null || resultSet.ChildElements.Length == 0)
                    {
                        setContents("");
                        return;
                    }
                }

                // The attribute names are parsed from the attributes text (default "id") on both
                // paths. They are used to clear old values and to build attributesasarray.
                string[] attributes = template.context.getWebServicesClient().parseQueriedAttributes(tmpAttributes);
                List<TemplateFile> usedTemplates = new List<TemplateFile>();
                // Sort values are keyed by the TemplateFile instance they belong to.
                Dictionary<TemplateFile, object> sortValues = new Dictionary<TemplateFile, object>();
                int loopIndex = 0;

               
                // The same two dictionaries are refilled for every item rather than created anew.
                Dictionary<string, object> dataToPassToLoop = new Dictionary<string, object>();
                foreach (SELVANOWebServices.ResultObject resultObject in resultSet.ChildElements)
                {
                    foreach (string attribute in attributes)
                    {
                        // Resetting every attribute to "" keeps a value from the previous object
                        // from showing through when the current object lacks it.
                        expressionArguments[attribute] = "";
                        dataToPassToLoop[attribute] = "";
                    }
                    expressionArguments["loopindex"] = loopIndex;
                    dataToPassToLoop["loopindex"] = loopIndex;
                    // The writes happen in a fixed order, and later ones win on a name clash:
                    // cleared attributes, then loopindex, tag parameters, the loop parameter and
                    // finally the object's own values.
                    foreach (string paramName in parameters.Keys)
                    {
                        expressionArguments[paramName] = parameters[paramName];
                        dataToPassToLoop[paramName] = parameters[paramName];
                    }
                    if (!string.IsNullOrEmpty(tmpLoopParameter))
                    {
                        // The loop parameter names the variable that holds the current item's id;
                        // for example, loopparameter "oid" sets oid to the object's Id.
                        expressionArguments[tmpLoopParameter] = resultObject.Id;
                        dataToPassToLoop[tmpLoopParameter] = resultObject.Id;
                    }
                    if (resultObject.ChildElements != null)
                    {
                        foreach (SELVANOWebServices.GenericElement element in resultObject.ChildElements)
                        {
                            // Every child element is read as a ValueElement and stored under its
                            // own name.
                            SELVANOWebServices.ValueElement valueElement = (SELVANOWebServices.ValueElement)element;
                            expressionArguments[valueElement.Name] = valueElement.Value;
                            dataToPassToLoop[valueElement.Name] = valueElement.Value;
                        }
                    }
                    string[] valuesDataArray = new string[attributes.Length];
                    for (int i = 0; i < attributes.Length; i++)
                    {
                        // Filled after the object's values are written, so it holds them in the
                        // order of the queried attributes.
                        valuesDataArray[i] = (string)dataToPassToLoop[attributes[i]];
                    }
                    // attributesasarray goes only to the child template, so the filter and
                    // sortvalue expressions cannot see it.
                    dataToPassToLoop["attributesasarray"] = valuesDataArray;
                    if (tmpFilter != null)
                    {
                        // The filter must evaluate to a boolean. False drops the item before a
                        // template is built or loopindex advances, so with three objects where the
                        // second is filtered out, the rendered ones get loopindex 0 and 1.
                        object filterResult = template.context.getExpressionEngine().evaluateExpression<object>(tmpFilter, expressionArguments);
                        if (!(filterResult is Boolean))
                        {
                            throw new Exception("Filtering expression \"" + tmpFilter + "\" was not evaluated to boolean (either true or false)");
                        }
                        if (!(Boolean)filterResult)
                        {
                            continue;
                        }
                    }
                    string tpl = tmpTpl;
                    if ((string.IsNullOrEmpty(tpl)) && !string.IsNullOrEmpty(tmpTplExpression))
                    {
                        // tplexpression is evaluated with the item's variables, so each item can
                        // choose its own template path.
                        tpl = template.context.getExpressionEngine().evaluateExpression<string>(tmpTplExpression, dataToPassToLoop);
                    }

                    TemplateFile templateFile = new TemplateFile(getTemplateAbsolutePath(tpl), tmpTemplateData, dataToPassToLoop, template.context);
                    usedTemplates.Add(templateFile);
                    if (tmpSortValue != null)
                    {
                        // The sort value is evaluated against expressionArguments, at the same
                        // point as the filter.
                        sortValues.Add(templateFile, template.context.getExpressionEngine().evaluateExpression<object>(tmpSortValue, expressionArguments));
                    }
                    loopIndex += 1;
                }

                if (tmpSortValue != null)
                {
                    // Without sortvalue, the items keep the order of the query result or of the
                    // list.
                    usedTemplates.Sort(new SortValueComparer(sortValues));
                }

                List<string> stringResults = new List<string>();

                foreach (TemplateFile usedTemplate in usedTemplates)
                {
                    // Contents are requested only here, after all items have been collected and
                    // sorted.
                    stringResults.Add(usedTemplate.getContents());
                }

                // The renderings are concatenated with nothing between them.
                string result = string.Join("", stringResults);

                // This will be contents for loop tag tooole
                setContents(result);
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }


        }
    }
}
