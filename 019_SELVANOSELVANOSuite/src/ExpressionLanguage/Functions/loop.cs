/*
 * Runs an expression over an array, one element at a time. Each evaluation sees the element's
 * index, its value and the previous evaluation's result, and the last result is returned.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // Loop
    public class loop : ExpressionFunctionBase {
        public loop(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2){}

        public override object evaluate() {
            object[] arr = getMandatoryArrayParameter<object>(0, false, true);
            if (arr == null) {
                return null;
            }

            string expression = getMandatoryParameter<string>(1, false, false);

            object result = null;
            // An empty array skips the loop and returns null. For three elements, previousresult
            // is first null, then the first result, then the second, and the third result is
            // returned.
            for (int i = 0; i < arr.Length; i++) {
                Dictionary<string, object> args = new Dictionary<string, object>();
                foreach (string key in contextArguments.Keys) {
                    args[key] = contextArguments[key];
                }

                // These keys are set after the context copy, so they override any context argument
                // with the same name.
                args["index"] = i;
                args["previousresult"] = result;
                args["value"] = arr[i];
                result = context.getExpressionEngine().evaluateExpression<object>(expression, args);
            }

            return result;
        }
    }
}
