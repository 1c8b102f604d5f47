/*
 * Adds up the items of one array parameter as doubles, using the invariant culture so that text
 * such as "1.5" parses the same way under any machine locale. A null array sums to 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class sum : ExpressionFunctionBase
    {
        public sum(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            DataArray array = getMandatoryArrayParameter(0, true);
            if (array == null) return (double)0;

            double sum = 0;
            for (int i = 0; i < array.count(); i++)
            {
                // Null items are skipped, so [1, null, 2] sums to 3.
                if (array.getItem(i) == null) continue;

                // Convert to double
                double valueAsDouble = 0;
                try
                {
                    valueAsDouble = Convert.ToDouble(array.getItem(i), CultureInfo.InvariantCulture);
                } catch (Exception)
                {
                    // Any item that cannot be converted stops the whole sum with an error that
                    // names the value.
                    throw new Exception("Value \"" + array.getItem(i) + "\" cannot be converted to numeric");
                }

                // Add to sum
                sum += valueAsDouble;
            }
            
            return sum;
        }
    }
}
