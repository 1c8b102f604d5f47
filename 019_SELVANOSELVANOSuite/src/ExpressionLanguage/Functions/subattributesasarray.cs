/*
 * Queries the server for tags of a given kind and returns one attribute value from each tag that
 * passes a filter expression, as a DataArray. Each tag becomes a variable dictionary built from
 * the caller's context arguments, the tag name under "sys:tagname", the tag's own attributes, its
 * subelements' attributes as subelementname_attributename, and its index under "ordernumber". The
 * filter is evaluated against that dictionary. The requested value is kept when the filter is true
 * and the value is not empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class subattributesasarray : ExpressionFunctionBase
    {
        public subattributesasarray(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, 4)
        {
        }

        public override object evaluate()
        {
            string xmlTag = getMandatoryParameter<string>(0, false, false);
            string xpath = getMandatoryParameter<string>(1, false, false);
            string attributeName = getMandatoryParameter<string>(2, false, false);
            string filterExp = getMandatoryParameter<string>(3, false, true);

            // Fetch the tags from the server
            var fetchXpath = "[" + xmlTag + "]";
            var scope = "";
            var where = "";
            var fetch = xpath;
            var order = "";
            // Only the xmlTag wrapped in brackets and the fetch path are sent; scope, where and
            // order are empty strings.
            ResultSet rs = context.getWebServicesClient().queryObjects(fetchXpath, scope, where, fetch, order);

            List<string> values = new List<string>();

            // Only the children of the first child of the first result element are processed; a
            // shallower or empty response skips the loop and returns an empty DataArray.
            if (rs != null && rs.ChildElements != null && rs.ChildElements.Length > 0 &&
                rs.ChildElements[0].ChildElements != null && rs.ChildElements[0].ChildElements.Length > 0 &&
                rs.ChildElements[0].ChildElements[0].ChildElements != null)
            {

                if (string.IsNullOrEmpty(filterExp))
                {
                    // A null or empty filter becomes "true", so every tag with a non-empty value
                    // is kept.
                    filterExp = "true";
                }

                // Process the tags
                for (int i = 0; i < rs.ChildElements[0].ChildElements[0].ChildElements.Length; i++)
                {

                    // Use a new dictionary in order to store the attributes of the current tag in the dictionary
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();

                    // Copy the context arguments to the dictionary
                    foreach (string hi in contextArguments.Keys)
                    {
                        // Keys are written with the indexer, so later entries for the tag name,
                        // attributes and ordernumber overwrite context arguments of the same name
                        // instead of throwing.
                        dictionary[hi] = contextArguments[hi];
                    }

                    var tagName = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i]).Name;
                    string retrievedAttributeValue = "";
                    // The special name "sys:tagname" selects the tag name itself as the returned
                    // value.
                    if(attributeName == "sys:tagname")
                    {
                        retrievedAttributeValue = tagName;
                    }

                    // Add tag name to the dictionary
                    dictionary["sys:tagname"] = tagName;

                    // Add the attributes of the tag
                    for (int j = 0; ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes != null && j < ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes.Length; j++)
                    {

                        // Names and values are lowercased for the filter, so attributeName must be
                        // lowercase to match; the returned values keep their case.
                        var name = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes[j].Name.ToLower();
                        var value = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes[j].Value.ToLower();

                        if(name == attributeName)
                        {
                            retrievedAttributeValue = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i]).Attributes[j].Value;
                        }

                        // Because names and values are lowercased, the filter must compare against
                        // lowercase literals.
                        dictionary[name] = value;
                    }

                    // Add the attributes of subelements of the xml tag with the form subelementname_attributename
                    if (rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements != null)
                    {
                        for (int j = 0; j < rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements.Length; j++)
                        {
                            for (int k = 0; ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes != null && k < ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes.Length; k++)
                            {

                                // The name of the subelement is added as prefix
                                var name = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Name.ToLower() + "_" + ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes[k].Name.ToLower();
                                // Example: a subelement Owner with attribute Id="AB" yields the
                                // key "owner_id" with value "ab"; if attributeName is "owner_id",
                                // the returned value is "AB".
                                var value = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes[k].Value.ToLower();

                                if(name == attributeName)
                                {
                                    // If several attributes map to attributeName, the last one
                                    // found wins, because each match overwrites the retrieved
                                    // value.
                                    retrievedAttributeValue = ((Element)rs.ChildElements[0].ChildElements[0].ChildElements[i].ChildElements[j]).Attributes[k].Value;
                                }

                                dictionary[name] = value;
                            }
                        }
                    }

                    // Add the current tag index for later sorting
                    dictionary["ordernumber"] = i;

                    // Evaluate the expression using the dictionary as content argument
                    object result = null;
                    try
                    {
                        result = context.getExpressionEngine().evaluateExpression<object>(filterExp, dictionary);
                    } catch (System.ArgumentException e)
                    {
                        // Only an ArgumentException from the evaluation is wrapped, with the
                        // original as the inner exception; other exceptions propagate unchanged.
                        throw new Exception("The XML tag perhaps doesn't have the expected attribute", e);
                    }
                    
                    // Convert.ToBoolean gives false for a null result and accepts booleans,
                    // numbers or the strings "True" and "False"; other strings throw
                    // FormatException. Tags whose requested value is missing or empty are skipped
                    // even when the filter passes.
                    if (Convert.ToBoolean(result, CultureInfo.InvariantCulture) && !String.IsNullOrEmpty(retrievedAttributeValue))
                    {
                        values.Add(retrievedAttributeValue);
                    }
                }
            }

            // Values keep the order of the tags in the response.
            return new DataArray(values.ToArray());
        }
    }
}
