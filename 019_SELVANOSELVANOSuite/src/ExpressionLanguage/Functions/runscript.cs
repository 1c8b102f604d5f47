/*
 * Calls a named function in the script engine given as the first argument, forwards every argument
 * after the second to it, and returns its result.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ScriptLanguage.Execution;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class runscript:ExpressionFunctionBase
    {
        public runscript(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, Int32.MaxValue)
        {
        }

        public override object evaluate()
        {
            ScriptEngine engine = getMandatoryParameter<ScriptEngine>(0, false, true);
            string functionName = getMandatoryParameter<string>(1, false, false);
            // Arguments shift down by two: with five parameters, parameters 2 to 4 become args[0]
            // to args[2]; with exactly two, an empty array is passed.
            object[] args = new object[getParametersCount() - 2];
            for (int i = 2; i < getParametersCount(); i++) {
                args[i - 2] = getMandatoryParameter(i, true);
            }
            return engine.executeFunction(functionName, args);
        }
    }
}
