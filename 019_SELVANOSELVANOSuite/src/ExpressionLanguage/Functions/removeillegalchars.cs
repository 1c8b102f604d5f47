/*
 * Filters a string one character at a time against an allowed set and a disallowed set, and puts a
 * replacement string in place of each rejected character.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class removeillegalchars:ExpressionFunctionBase
    {
        public removeillegalchars(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 4)
        {
        }

        public override object evaluate()
        {
            string str = getMandatoryParameter<string>(0, true, true);
            // Null or empty input is returned unchanged before either set is read.
            if (string.IsNullOrEmpty(str)) return str;
            string allowed = getMandatoryParameter<string>(1, true, true);
            string disallowed = getMandatoryParameter<string>(2, true, true);
            // The replacement defaults to the empty string, which simply drops rejected
            // characters.
            string replacement = getOptionalParameter<string>(3, "", false, true);
            var filtered = "";

            for (int i = 0; i < str.Length; i++)
            {
                // The disallowed set wins over the allowed set, and a null allowed set accepts
                // every character not disallowed. Example: "a-b!" with allowed "ab-", disallowed
                // "-" and replacement "_" gives "a_b_".
                if (disallowed != null && disallowed.Contains(str[i] + ""))
                {
                    filtered += replacement;
                }
                else if (allowed == null || allowed.Contains(str[i] + ""))
                {
                    filtered += str[i];
                }
                else
                {
                    filtered += replacement;
                }
            }
            return filtered;
        }
    }
}
