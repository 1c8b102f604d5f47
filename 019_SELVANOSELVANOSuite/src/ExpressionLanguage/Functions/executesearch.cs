/*
 * Implements an expression function that takes an XML search configuration, runs one search per
 * scope part, and returns the distinct ids of the objects it finds. For each scope part, the
 * criteria tree (its own or the shared top-level one) is translated twice.
 * getWebServiceSearchCriteria builds a query string for the From call, and
 * getExpressionEngineSearchCriteria builds a filter for the Where call that rechecks text
 * comparisons on the returned rows. Attribute names found in the criteria are added to the
 * retrieved columns so that the filter can read them. The ids of each part, optionally mapped
 * through a transformation query, are merged into a running array by union, except or intersect
 * according to the root's scopecombining attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using SELVANO.SELVANOSuite.WebServicesExtensions;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Every XPath query in this class uses the search prefix, so configuration elements outside
    /// SEARCH_CONFIGURATION_NAMESPACE are never matched.
    /// </summary>
    public class executesearch : ExpressionFunctionBase
    {
        public const String SEARCH_CONFIGURATION_NAMESPACE = "http://www.selvano.com/SELVANOSuite/ExecuteSearch";

        /// <summary>
        /// Built once per instance and shared by evaluate and all the criteria walkers; it maps the
        /// search prefix to the configuration namespace.
        /// </summary>
        private XmlNamespaceManager namespaceManager;

        public executesearch(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        {
            namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("search", SEARCH_CONFIGURATION_NAMESPACE);

        }

        public override Object evaluate()
        {
            // Parameter 0 must be the configuration document; a null value stops evaluation before
            // any search runs.
            XDocument searchConfiguration = getMandatoryParameter<XDocument>(0, false, true);
            if (searchConfiguration == null)
                throw new Exception("Search configuration cannot be null");


            // A missing scopecombining attribute gives an empty string, which the combination
            // choice below treats like "or".
            string combinationMethod = getAttributeValue(searchConfiguration.Root.Attribute("scopecombining"));

            // If the configuration has no scope parts, the loop is skipped and the function
            // returns ArrayDistinct of an empty array.
            XElement[] scopeParts = searchConfiguration.XPathSelectElements("/search:executesearch/search:scopepart", namespaceManager).ToArray();

            XElement baseCriteria = searchConfiguration.XPathSelectElement("/search:executesearch/search:criteria", namespaceManager);

            // Accumulates ids across scope parts; it starts empty, so the union for the first part
            // simply yields that part's ids.
            DataArray objectIds = new DataArray();

            for (int i = 0; i < scopeParts.Length; i++)
            {
                // Attribute names are lowercased and serve two roles: the fields searched when a
                // comparison names no attribute, and the columns requested from the search.
                XElement[] attributeElems = scopeParts[i].XPathSelectElements("search:attribute", namespaceManager).ToArray();

                List<string> searchAttributes = new List<string>();
                List<string> allAttributesToRetrieve = new List<string>();

                for (int j = 0; j < attributeElems.Length; j++)
                {
                    searchAttributes.Add(getAttributeValue(attributeElems[j].Attribute("name")).ToLower());
                    allAttributesToRetrieve.Add(getAttributeValue(attributeElems[j].Attribute("name")).ToLower());
                }
                // The id column is always requested because the combination step below reads ids
                // through DatasetColumnToArray([dataset], 'id').
                if (!allAttributesToRetrieve.Contains("id"))
                    allAttributesToRetrieve.Add("id");
                String[] searchAttributesArr = searchAttributes.ToArray();

                XElement criteria = scopeParts[i].XPathSelectElement("search:criteria", namespaceManager);

                // If criteria is not defined within the scope part, use the base one
                if (criteria == null)
                    criteria = baseCriteria;

                if (criteria == null)
                    throw new Exception("Search criteria was not found in ExecuteSearch function");

                // Only the listed search attributes feed the query string; attributes named inside
                // the criteria are added to the retrieved columns afterwards.
                string criteriaStr = getWebServiceSearchCriteria(criteria, searchAttributesArr);

                foreach (string criteriaStrAttr in getWsAttributesUsedInCriteria(criteria))
                    allAttributesToRetrieve.Add(criteriaStrAttr);

                // Execute search with web service
                Dictionary<string, Object> args = new Dictionary<string, Object>();
                args.Add("query", getAttributeValue(scopeParts[i].Attribute("query")));
                args.Add("criteria", criteriaStr);
                args.Add("options", (scopeParts[i].Attribute("options") == null ? "" : getAttributeValue(scopeParts[i].Attribute("options"))));
                // Distinct drops names that appear more than once, for example an attribute listed
                // both in the scope part and in a criterion, giving a list such as
                // "name,title,id".
                args.Add("attributes", String.Join(",", allAttributesToRetrieve.Distinct().ToArray()));

                // The bracketed names in the expression are filled from args, so the query,
                // criteria, attribute list and options are passed as values rather than spliced
                // into the expression text.
                DataSet wsSearchResults = (DataSet)context.getExpressionEngine().evaluateExpression<object>("From([query], [criteria], '', [attributes], [options])", args);

                // The same criteria tree is rebuilt as an expression-engine filter, starting
                // un-negated, so that text rules like "begins" and case matching are rechecked on
                // the rows the web service returned.
                string expeCriteriaStr = getExpressionEngineSearchCriteria(criteria, searchAttributesArr, false);
                args = new Dictionary<string, object>();
                args.Add("dataset", wsSearchResults);
                args.Add("expression", expeCriteriaStr);
                wsSearchResults = (DataSet)context.getExpressionEngine().evaluateExpression<object>("Where([dataset], [expression])", args);

                args = new Dictionary<string, object>();
                string transformation = (scopeParts[i].Attribute("transformation") == null ? "" : getAttributeValue(scopeParts[i].Attribute("transformation")));


                // Depending on the scope part combination method, execute the scope step
                args = new Dictionary<string, object>();
                args.Add("combinedObjects", objectIds);
                args.Add("dataset", wsSearchResults);


                string methodName = "";
                // Default -> combine with OR
                if (i == 0 || String.IsNullOrEmpty(combinationMethod) || combinationMethod == "or")
                    methodName = "ArrayUnion";
                else if (combinationMethod == "not")
                    // Not keeps the objects found so far that this part does not find
                    methodName = "ArrayExcept";
                else
                    methodName = "ArrayIntersect";


                // Without a transformation, the part contributes its own ids. With one, the ids
                // are joined with commas inside brackets, the transformation text is appended
                // after a dot, and the id column of that QueryObjects result is used instead.
                if (String.IsNullOrEmpty(transformation))
                    objectIds = (DataArray)context.getExpressionEngine().evaluateExpression<object>(
                        methodName + "([combinedObjects], DatasetColumnToArray([dataset], 'id'))", args);
                else
                    objectIds = (DataArray)context.getExpressionEngine().evaluateExpression<object>(
                        methodName + "([combinedObjects], QueryObjects('[' + Concatenate(DatasetColumnToArray([dataset], 'id'), ',') + ']." + transformation + "', '', '', 'id', ''))", args);
            }

            Dictionary<string, object> distinctArgs = new Dictionary<string, object>();
            distinctArgs.Add("combinedObjects", objectIds);
            // Removes repeated ids, which union or repeated scope parts can leave in the combined
            // array.
            return context.getExpressionEngine().evaluateExpression<object>("ArrayDistinct([combinedObjects])", distinctArgs);
        }

        /// <summary>
        /// Builds the web-service query string recursively: child criteria are converted first,
        /// then the node's type decides how they are joined, so an error in a nested node surfaces
        /// before its parent is checked.
        /// </summary>
        private string getWebServiceSearchCriteria(XElement criteria, string[] searchAttributes)
        {
            XElement[] subCriterias = criteria.XPathSelectElements("search:criteria", namespaceManager).ToArray();
            List<string> subCriteriaStrs = new List<string>();
            for (int i = 0; i < subCriterias.Length; i++)
                subCriteriaStrs.Add(getWebServiceSearchCriteria(subCriterias[i], searchAttributes));

            string type = getAttributeValue(criteria.Attribute("type"));

            if (type == "comparison")
            {
                if (subCriteriaStrs.Count != 0)
                    throw new Exception("\"comparison\" type of criteria illegally contains subcriterias in ExecuteSearch function");

                string text = getAttributeValue(criteria.Attribute("text"));
                string number = getAttributeValue(criteria.Attribute("number"));
                string date = getAttributeValue(criteria.Attribute("date"));
                string attribute = getAttributeValue(criteria.Attribute("attribute"));
                string comparisonType = getAttributeValue(criteria.Attribute("comparisontype"));
                string matchCase = getAttributeValue(criteria.Attribute("matchcase"));

                // Text comparisons (contains, begins, is) require a text attribute and forbid
                // number and date; relational operators require number or date and forbid text;
                // isnull is not checked here.
                if ((new string[] { "contains", "begins", "is" }).Contains(comparisonType) && criteria.Attribute("text") == null)
                    throw new Exception("\"text\" attribute is not defined for the defined comparison type in ExecuteSearch function");

                if ((new string[] { "contains", "begins", "is" }).Contains(comparisonType))
                    if (criteria.Attribute("number") != null || criteria.Attribute("date") != null)
                        throw new Exception("\"number\" or \"date\" attributes must not be defined for the defined comparison type in ExecuteSearch function");

                if ((new string[] { "=", "<", ">", "<=", ">=", "<>" }).Contains(comparisonType) && criteria.Attribute("text") != null)
                    throw new Exception("\"text\" attribute must not be defined for the defined comparison type in ExecuteSearch function");

                if ((new string[] { "=", "<", ">", "<=", ">=", "<>" }).Contains(comparisonType) && criteria.Attribute("number") == null && criteria.Attribute("date") == null)
                    throw new Exception("\"number\" or \"date\" attribute is not defined for the defined comparison type in ExecuteSearch function");

                // If certain attribute is not defined, search from all attributes of web service
                if (String.IsNullOrEmpty(attribute))
                {
                    // No search attributes defined -> throw error
                    if (searchAttributes.Length == 0)
                        throw new Exception("No attributes are defined for a criteria in ExecuteSearch function");
                    // Example: searchAttributes name and title with contains "x",
                    // case-insensitive, yields (find(lower("x"), lower(name)) OR find(lower("x"),
                    // lower(title))).
                    string[] searchAttrStrs = new string[searchAttributes.Length];
                    for (int i = 0; i < searchAttributes.Length; i++)
                        searchAttrStrs[i] = getWebServiceSearchCriteriaPart(matchCase == "true", comparisonType, text, number, date, searchAttributes[i]);
                    return "(" + String.Join(" OR ", searchAttrStrs) + ")";
                }
                else
                    return getWebServiceSearchCriteriaPart(matchCase == "true", comparisonType, text, number, date, attribute);
            }
            else if ((new string[] { "and", "or" }).Contains(type))
                return "(" + String.Join<string>(" " + type.ToUpper() + " ", subCriteriaStrs) + ")";
            else if (type == "not")
            {
                if (subCriteriaStrs.Count != 1)
                    throw new Exception("\"not\" type of criteria contains " + subCriteriaStrs.Count + " subcriterias (only one is allowed) in ExecuteSearch function");
                // The single child is prefixed as-is, e.g. "NOT size=null" for an isnull
                // comparison on size.
                return "NOT " + subCriteriaStrs[0];
            }
            else
                throw new Exception("Unknown criteria type \"" + type + "\" in ExecuteSearch function");

        }

        /// <summary>
        /// Turns one comparison into query syntax. "contains" and "begins" both become a find call
        /// here; the stricter begins rule is applied later by the Where filter using IndexOf = 0.
        /// </summary>
        private string getWebServiceSearchCriteriaPart(bool matchcase, string comparisontype, string text, string number, string date, string attribute)
        {
            if (comparisontype == "contains" || comparisontype == "begins")
            {
                if (matchcase)
                    return "find(\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\", " + attribute + ")";
                else
                    return "find(lower(\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"), lower(" + attribute + "))";
            }
            else if (comparisontype == "is")
            {
                if (matchcase)
                    return attribute + "=\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                else
                    return "lower(" + attribute + ")=lower(\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")";
            }
            else if ((new string[] { "=", "<", ">", "<=", ">=", "<>" }).Contains(comparisontype))
            {
                // When only a date is given, it is parsed and reformatted through the expression
                // engine, and the resulting string is used in place of the number.
                if (String.IsNullOrEmpty(number))
                {
                    Dictionary<string, Object> parsingArgs = new Dictionary<string, object>();
                    parsingArgs.Add("input", date);
                    number = context.getExpressionEngine().evaluateExpression<string>("ConvertToString(ToMetricsDateFormat(StringToDate([input], false)))", parsingArgs);

                }

                // Number and operator are concatenated without spaces or quotes, e.g. attribute
                // size, ">=" and 10 give size>=10.
                return attribute + comparisontype + number;
            }
            else if (comparisontype == "isnull")
            {
                // An isnull comparison ignores text, number and date and only tests the attribute
                // against null.
                return attribute + "=null";
            }
            else
                throw new Exception("Comparison type \"" + comparisontype + "\" is unknown in ExecuteSearch function");
        }

        // Negated tells that the criteria stands under an odd number of "not"s
        private string getExpressionEngineSearchCriteria(XElement criteria, string[] searchAttributes, bool negated)
        {
            XElement[] subCriterias = criteria.XPathSelectElements("search:criteria", namespaceManager).ToArray();
            List<string> subCriteriaStrs = new List<string>();
            for (int i = 0; i < subCriterias.Length; i++)
                subCriteriaStrs.Add(getExpressionEngineSearchCriteria(subCriterias[i], searchAttributes, negated != (getAttributeValue(criteria.Attribute("type")) == "not")));

            string type = getAttributeValue(criteria.Attribute("type"));

            if (type == "comparison")
            {
                if (subCriteriaStrs.Count != 0)
                    throw new Exception("\"comparison\" type of criteria illegally contains subcriterias in ExecuteSearch function");

                string text = getAttributeValue(criteria.Attribute("text"));
                string number = getAttributeValue(criteria.Attribute("number"));
                string date = getAttributeValue(criteria.Attribute("date"));
                string attribute = getAttributeValue(criteria.Attribute("attribute"));
                string comparisonType = getAttributeValue(criteria.Attribute("comparisontype"));
                string matchCase = getAttributeValue(criteria.Attribute("matchcase"));

                // If certain attribute is not defined, search from all attributes of web service
                if (String.IsNullOrEmpty(attribute))
                {
                    // No search attributes defined -> throw error
                    if (searchAttributes.Length == 0)
                        throw new Exception("No attributes are defined for a criteria in ExecuteSearch function");
                    string[] searchAttrStrs = new string[searchAttributes.Length];
                    for (int i = 0; i < searchAttributes.Length; i++)
                        searchAttrStrs[i] = getExpressionEngineTextSearchCriteriaPart(matchCase == "true", comparisonType, text, number, date, searchAttributes[i], negated);
                    // Unlike the query string, the joiner is lowercase " or ", as the expression
                    // engine expects.
                    return "(" + String.Join(" or ", searchAttrStrs) + ")";
                }
                else
                    return getExpressionEngineTextSearchCriteriaPart(matchCase == "true", comparisonType, text, number, date, attribute, negated);
            }
            else if ((new string[] { "and", "or" }).Contains(type))
                return "(" + String.Join<string>(" " + type + " ", subCriteriaStrs) + ")";
            else if (type == "not")
            {
                if (subCriteriaStrs.Count != 1)
                    throw new Exception("\"not\" type of criteria contains " + subCriteriaStrs.Count + " subcriterias (only one is allowed) in ExecuteSearch function");
                // The child is wrapped in parentheses so the not applies to the whole
                // sub-expression.
                return "not (" + subCriteriaStrs[0] + ")";
            }
            else
                throw new Exception("Unknown criteria type \"" + type + "\" for text search in ExecuteSearch function");

        }

        /// <summary>
        /// Builds one row filter over a dataset column; the negated flag only affects the
        /// pass-through cases for relational and isnull comparisons.
        /// </summary>
        private string getExpressionEngineTextSearchCriteriaPart(bool matchcase, string comparisontype, string text, string number, string date, string attribute, bool negated)
        {
            if (comparisontype == "contains")
            {
                // Single quotes delimit the literal here, so backslashes and single quotes are
                // escaped, backslashes first.
                if (matchcase)
                    return "Contains([" + attribute + "],'" + text.Replace("\\", "\\\\").Replace("'", "\\'") + "')";
                else
                    return "Contains(ToLower([" + attribute + "]), '" + text.Replace("\\", "\\\\").Replace("'", "\\'").ToLower() + "')";
            }
            else if (comparisontype == "begins")
            {
                if (matchcase)
                    return "IndexOf([" + attribute + "],'" + text.Replace("\\", "\\\\").Replace("'", "\\'") + "')=0";
                else
                    return "IndexOf(ToLower([" + attribute + "]),'" + text.Replace("\\", "\\\\").Replace("'", "\\'").ToLower() + "')=0";
            }
            else if (comparisontype == "is")
            {
                if (matchcase)
                    return "[" + attribute + "]='" + text.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                else
                    return "ToLower([" + attribute + "])='" + text.Replace("\\", "\\\\").Replace("'", "\\'").ToLower() + "'";
            }
            else if ((new string[] { "=", "<", ">", "<=", ">=", "<>" }).Contains(comparisontype))
            {
                // Numeric, date and null comparisons are evaluated by the web service only: they keep
                // every row here, also under a "not"
                return negated ? "false" : "true";
            }
            else if (comparisontype == "isnull")
            {
                // Same pass-through as the relational operators: under negation, false becomes
                // true once the enclosing not is applied.
                return negated ? "false" : "true";
            }
            else
                throw new Exception("Comparison type \"" + comparisontype + "\" is unknown in ExecuteSearch function");
        }

        // Gets attributes with attribute = information from criteria, which needs to be parsed with ws as well,
        // otherwise the text search fails because of lack of information
        private List<string> getWsAttributesUsedInCriteria(XElement criteria)
        {
            // Names are collected from this node and every nested criterion in tree order; repeats
            // are kept here and removed by Distinct when the attribute list is joined.
            List<string> attributes = new List<string>();

            string attribute = getAttributeValue(criteria.Attribute("attribute"));
            if (!String.IsNullOrEmpty(attribute))
                attributes.Add(attribute);

            XElement[] subCriterias = criteria.XPathSelectElements("search:criteria", namespaceManager).ToArray();
            for (int i = 0; i < subCriterias.Length; i++)
                foreach (string str in getWsAttributesUsedInCriteria(subCriterias[i]))
                    attributes.Add(str);

            return attributes;
        }

        private String getAttributeValue(XAttribute attribute)
        {
            // A missing attribute reads as an empty string, so callers treat absent and empty
            // alike; for example, a missing matchcase is not "true" and gives case-insensitive
            // matching.
            if (attribute == null)
                return "";
            return attribute.Value;
        }
    }
}
