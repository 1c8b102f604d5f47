/*
 * Runs an object query through the web services client and turns the result into a DataSet whose
 * columns are the attributes parsed from the search-attribute argument. Each child element of the
 * result becomes one row, with its values placed by column name. Criteria and add-only arguments
 * given as null are sent as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class from : ExpressionFunctionBase
    {
        public @from(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 4, 5)
        {

        }

        public override Object evaluate()
        {
            string query = getMandatoryParameter<string>(0, false, false);
            string criteria = getMandatoryParameter<string>(1, false, true);
            if (criteria == null) criteria = "";
            string addOnly = getMandatoryParameter<string>(2, false, true);
            if (addOnly == null) addOnly = "";
            string searchAttrs = getMandatoryParameter<string>(3, false, false);
            string combined = getOptionalParameter<string>(4, "", false, true);

            ResultSet resultSet = context.getWebServicesClient().queryObjects(query, criteria, addOnly, searchAttrs, combined);
            
            
            // Columns come from the parsed attribute list, not from the result. An empty list
            // throws, but only after the query has already run.
            string[] queriedAttrs = context.getWebServicesClient().parseQueriedAttributes(searchAttrs);

            if (queriedAttrs == null || queriedAttrs.Length == 0)
                throw new Exception("Dataset contains no columns; some attributes need to be defined.");
            DataSet dataset = new DataSet(queriedAttrs);
            
            // Result set can be null if from search is executed with no matches found
            if (resultSet == null || resultSet.ChildElements == null)
                return dataset;

            for(int i=0; i<resultSet.ChildElements.Length; i++)
            {
                object[] values = new object[queriedAttrs.Length];

                // The element's Id is stored under the key id, so a column named id receives it. A
                // child attribute also named id, or any repeated name, overwrites the earlier
                // value.
                Dictionary<string, string> attributeValues = new Dictionary<string, string>();
                attributeValues["id"] = resultSet.ChildElements[i].Id;
                if (resultSet.ChildElements[i].ChildElements != null)
                {
                    for (int j = 0; j < resultSet.ChildElements[i].ChildElements.Length; j++)
                        attributeValues[resultSet.ChildElements[i].ChildElements[j].Name] = resultSet.ChildElements[i].ChildElements[j].Value;
                }

                // Values are picked by column name, so extra attributes are dropped and absent
                // ones become null. With columns id and name, an element with Id 7 and children
                // name=X and type=Y gives the row 7, X.
                for (int a = 0; a < queriedAttrs.Length; a++)
                    if (attributeValues.ContainsKey(queriedAttrs[a]))
                        values[a] = attributeValues[queriedAttrs[a]];
                    else
                        values[a] = null;

                dataset.addRow(values);
            }

            return dataset;
        }
    }
}
