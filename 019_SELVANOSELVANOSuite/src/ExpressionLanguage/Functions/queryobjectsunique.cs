/*
 * Runs a server-side object query through the web services client and returns the fetched values
 * as one string, with duplicates removed and the rest joined by a separator. The first four
 * arguments and the optional order go straight to queryObjects. The sixth argument is used only
 * here, as the separator for string.Join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.ScriptLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class queryobjectsunique : ExpressionFunctionBase
    {
        public queryobjectsunique(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, 6)
        {
        }

        public override object evaluate()
        {
            string xpath = getMandatoryParameter<string>(0, false, false);
            string scope = getMandatoryParameter<string>(1, false, true);
            string where = getMandatoryParameter<string>(2, false, true);
            string fetch = getMandatoryParameter<string>(3, false, false);
            string order = getOptionalParameter<string>(4, "", false, true);
            string join = getOptionalParameter<string>(5, "", false, true);

            // Call query objects using the web services client
            ResultSet res = context.getWebServicesClient().queryObjects(xpath, scope, where, fetch, order);

            // Iterate through the results, grab the desired data
            List<string> data = new List<string>();
            // The loop condition guards against a null result set or a null child list, so a
            // missing or empty response yields an empty string.
            for (int i = 0; res != null && res.ChildElements != null && i < res.ChildElements.Length; i++)
            {
                // The fetch name is compared case-insensitively, so "ID" or "Id" also take each
                // object's Id instead of its first value element.
                if (fetch.ToLower() == "id")
                {
                    data.Add(((ResultObject)res.ChildElements[i]).Id);
                }
                else if (res.ChildElements[i].ChildElements != null && res.ChildElements[i].ChildElements.Length > 0)
                {
                    // Objects with no child elements are skipped; otherwise only the first child
                    // is read, cast to ValueElement.
                    data.Add(((ValueElement)((ResultObject)res.ChildElements[i]).ChildElements[0]).Value);
                }
            }

            // Remove the duplicates and join the data
            List<string> joinedData = new List<string>();
            // Distinct uses the default string comparison, so "A" and "a" both survive; for values
            // A, B, A and separator ";" the result is "A;B".
            foreach (string item in data.Distinct())
            {
                joinedData.Add(item);
            }
            return string.Join(join, joinedData.ToArray());
        }
    }
}
