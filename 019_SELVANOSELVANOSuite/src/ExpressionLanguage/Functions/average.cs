/*
 * Averages the items of an array by asking the expression engine to sum them and dividing by the
 * item count. An empty array gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class average : ExpressionFunctionBase
    {
        public average(IFunctionArguments arguments, IContextManager context, IDictionary<string, Object> contextArguments) : base(arguments, context, contextArguments, minimumNumberOfParameters: 1, maximumNumberOfParameters: 1)
        {
        }

        public override Object evaluate()
        {
            DataArray array = getMandatoryArrayParameter(0, false);

            if (array.count() == 0)
                return null;

            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("value", array);

            // The sum comes back as an object and is unboxed to double, so this works only when
            // sum returns a double. For 2, 4 and 9 the sum is 15, and 15 / 3 = 5.
            double sum = (double)context.getExpressionEngine().evaluateExpression<object>("sum([value])", dictionary);
            return sum / array.count();
        }
    }
}
