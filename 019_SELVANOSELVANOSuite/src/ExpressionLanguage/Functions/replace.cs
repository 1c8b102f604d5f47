/*
 * Replaces every occurrence of one substring with another. The input comes back unchanged when it
 * is null or empty, or when either the search or the replacement string is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class replace:ExpressionFunctionBase
    {
        public replace(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3)
        {
        }

        public override object evaluate()
        {
            string str = getMandatoryParameter<string>(0, true, true);
            if (string.IsNullOrEmpty(str)) return str;

            string from = getMandatoryParameter<string>(1, true, true);
            if (from == null) return str;

            string to = getMandatoryParameter<string>(2, true, true);
            if (to == null) return str;

            // String.Replace compares ordinally and replaces all occurrences, not just the first.
            return str.Replace(from, to);
        }
    }
}
