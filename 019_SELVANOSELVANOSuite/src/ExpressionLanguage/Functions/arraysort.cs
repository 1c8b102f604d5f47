/*
 * Sorts an array. Without an order array it uses DataArray.sort. With one, the listed values come
 * first in the listed order, and everything else follows in List.Sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraysort : ExpressionFunctionBase
    {
        public arraysort(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

        public override Object evaluate()
        {
            DataArray arr = getMandatoryArrayParameter(0, true);
            if (arr == null)
                return null;
            DataArray orderArray = getOptionalArrayParameter(1, false);
            if (orderArray == null)
                return arr.sort();

            List<object> source = new List<object>(arr.getData());
            List<object> sorted = new List<object>();

            for (int i = 0; i < orderArray.count(); i++)
            {
                // All copies of each order value are moved, and order values absent from the array
                // are skipped: items c, a, b, a with order b, a give b, a, a, c.
                while (source.Contains(orderArray.getItem(i)))
                {
                    source.Remove(orderArray.getItem(i));
                    sorted.Add(orderArray.getItem(i));
                }
            }

            // The leftover items use the default comparer, so they need to be comparable with each
            // other.
            source.Sort();

            foreach (object o in source)
            {
                sorted.Add(o);
            }

            return new DataArray(sorted);
        }
    }
}
