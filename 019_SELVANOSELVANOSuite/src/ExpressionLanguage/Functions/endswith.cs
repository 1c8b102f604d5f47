/*
 * Tests whether the first string argument ends with the second and hands the bool back to the
 * expression engine.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class endswith : ExpressionFunctionBase
    {
        public endswith(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 2, 2)
        {

        }

        public override Object evaluate()
        {
            string str1 = getMandatoryParameter<string>(0, true, true);
            // A null for either argument gives false rather than an error; the check itself is
            // String.EndsWith(string), which compares by the current culture.
            if (str1 == null) return false;
            string str2 = getMandatoryParameter<string>(1, true, true);
            if (str2 == null) return false;
            return str1.EndsWith(str2);
        }
    }
}
