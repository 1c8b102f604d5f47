/*
 * Tests whether one string begins with another, returning false when either argument is null.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class startswith:ExpressionFunctionBase
    {
        public startswith(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            string str = getMandatoryParameter<string>(0, true, true);
            if (str == null) return false;
            string start = getMandatoryParameter<string>(1, true, true);
            if (start == null) return false;
            // String.StartsWith(string) compares in a culture-sensitive way, and an empty prefix
            // always gives true.
            return str.StartsWith(start);
        }
    }
}
