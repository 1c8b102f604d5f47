/*
 * Expression function that stops evaluation by throwing an exception whose message is its single
 * string argument; it never returns a value.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class raiseerror:ExpressionFunctionBase
    {
        public raiseerror(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            string description = getMandatoryParameter<string>(0, false, false);
            throw new System.Exception(description);
        }
    }
}
