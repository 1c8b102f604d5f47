/*
 * Maps each item of an array through an expression string and returns a new DataArray of the
 * results in the same order. The expression engine evaluates the expression once per item, with
 * the caller's context arguments plus "value" (the item) and "index" (its zero-based position) as
 * named arguments.
 */
using System.Collections.Generic;
using System.Linq;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class transform : ExpressionFunctionBase
    {
        public transform(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            DataArray dataArray = getMandatoryArrayParameter(0, true);
            if (dataArray == null) return null;

            string expression = getMandatoryParameter<string>(1, false, false);
            // With no expression, the result is an object array of count() null entries, not a
            // DataArray.
            if (expression == null) return new object[dataArray.count()];

            // Do transformation
            List<object> returnArray = new List<object>();
            for(int i=0; i<dataArray.count(); i++)
            {
                Dictionary<string, object> expressionArguments = new Dictionary<string, object>();
                // Add context arguments to expression
                foreach(string contextArgument in this.contextArguments.Keys)
                {
                    // Context arguments are copied first so that "value" and "index" below
                    // overwrite any context argument with the same name.
                    expressionArguments[contextArgument] = this.contextArguments[contextArgument];
                }
                expressionArguments["value"] = dataArray.getItem(i);
                expressionArguments["index"] = i;

                object value = context.getExpressionEngine().evaluateExpression<object>(expression, expressionArguments);
                returnArray.Add(value);
            }

            return new DataArray(returnArray.ToArray());
        }

    }
}
