/*
 * Filters an array by a condition expression evaluated once per item, keeping the items for which
 * it is true in their original order.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraywhere : ExpressionFunctionBase
    {
        public arraywhere(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override Object evaluate()
        {
            DataArray arr = getMandatoryArrayParameter(0, true);
            string condition = getMandatoryParameter<string>(1, false, false);

            // A null array gives null, but only after the condition parameter has been read.
            if (arr == null)
            {
                return null;
            }

            List<object> result = new List<object>();
            for (int i = 0; i < arr.count(); i++)
            {
                var dict = new Dictionary<string, object>();
                // A fresh dictionary for each item holds the context arguments plus item and
                // index. These two are set after the copy, so they override context arguments with
                // the same names.
                foreach (string key in contextArguments.Keys)
                {
                    dict[key] = contextArguments[key];
                }
                dict["item"] = arr.getItem(i);
                dict["index"] = i;

                // The condition must evaluate to a Boolean. For the item 7 at index 2 it sees
                // [item] as 7 and [index] as 2.
                if (context.getExpressionEngine().evaluateExpression<Boolean>(condition, dict))
                {
                    result.Add(arr.getItem(i));
                }
            }
            return new DataArray(result);
        }
    }
}
