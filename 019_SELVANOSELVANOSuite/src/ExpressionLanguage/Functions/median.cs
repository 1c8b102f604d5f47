/*
 * Returns the median of the numeric values in an array, ignoring nulls. The result is always a
 * double.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    public class median : ExpressionFunctionBase {
        public median(IFunctionArguments args,
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context,
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1) { }

        public override object evaluate() {
            DataArray arr = getMandatoryArrayParameter(0, false);
            if (arr == null || arr.count() == 0) {
                return null;
            }
            // Go through all the values. We try to convert them to double and collect them.
            List<double> values = new List<double>();
            for (int i = 0; i < arr.count(); i++) {
                if (arr.getItem(i) != null) {
                    double value;
                    try {
                        // Strings are converted with the invariant culture. A value that cannot be
                        // converted stops the function with an error naming it.
                        value = Convert.ToDouble(arr.getItem(i), System.Globalization.CultureInfo.InvariantCulture);
                    } catch (Exception) {
                        throw new Exception("Value \"" + arr.getItem(i) + "\" cannot be converted to numeric");
                    }

                    values.Add(value);
                }
            }

            // If every item is null, nothing is left to rank and the result is null.
            if (values.Count == 0) {
                return null;
            }

            values.Sort();

            // Example: 5, 1, 3 sort to 1, 3, 5 and give 3. For an even count, 4, 1, 3, 2 sort to
            // 1, 2, 3, 4 and give the mean of 2 and 3, which is 2.5.
            if (values.Count % 2 == 0) {
                return ((values[values.Count / 2 - 1] + values[values.Count / 2]) / 2);
            } else {
                return values[values.Count / 2];
            }
        }
    }
}
