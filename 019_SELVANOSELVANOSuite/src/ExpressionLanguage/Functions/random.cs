/*
 * Expression function with no arguments that returns a double from 0 inclusive up to 1 exclusive,
 * drawn from a new Random on each evaluation.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class random : ExpressionFunctionBase
    {
        public random(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 0, 0)
        {
        }

        public override object evaluate()
        {
            return new Random().NextDouble();
        }
    }
}
