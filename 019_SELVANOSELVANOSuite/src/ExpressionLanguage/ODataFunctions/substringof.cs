/*
 * Implements substringof(part, full): true when the second argument contains the first, and false
 * if either argument is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.ODataFunctions
{
    public class substringof : ExpressionFunctionBase
    {
        public substringof(IFunctionArguments args, SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override object evaluate()
        {
            string partOf = getMandatoryParameter<string>(0, true);
            if (partOf == null)
            {
                return false;
            }
            string fullString = getMandatoryParameter<string>(1, true);
            if (fullString == null)
            {
                return false;
            }
            // string.Contains is ordinal and case-sensitive. Numbers are compared as invariant
            // text, so substringof(2, 123) is true.
            return fullString.Contains(partOf);
        }
    }
}
