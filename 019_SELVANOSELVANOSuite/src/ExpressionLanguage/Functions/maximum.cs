/*
 * Returns the largest numeric value in an array, skipping nulls, and returns whole-number results
 * as a long.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    public class maximum : ExpressionFunctionBase {
        public maximum(IFunctionArguments args,
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context,
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1) { }

        public override object evaluate() {
            DataArray arr = getMandatoryArrayParameter(0, false);
            // A null or empty array gives null.
            if (arr == null || arr.count() == 0) {
                return null;
            }
            // Go through all the values. We try to convert them to double. Save the largest.
            double maxValue = double.MinValue;
            for (int i = 0; i < arr.count(); i++) {
                if (arr.getItem(i) != null) {
                    double value;
                    try {
                        // Strings are converted with the invariant culture, so "2.5" reads as 2.5.
                        // Any value that cannot be converted stops the function with an error
                        // naming it.
                        value = Convert.ToDouble(arr.getItem(i), System.Globalization.CultureInfo.InvariantCulture);
                    } catch (Exception) {
                        throw new Exception("Value \"" + arr.getItem(i) + "\" cannot be converted to numeric");
                    }

                    // double.MinValue marks that no value has been seen yet, so the first non-null
                    // value is always taken.
                    if (maxValue == double.MinValue || value > maxValue) {
                        maxValue = value;
                    }
                }
            }

            // Every item was null
            if (maxValue == double.MinValue) {
                return null;
            }

            // Return as long if number is rounded
            if (Math.Round(maxValue) == maxValue && maxValue >= long.MinValue && maxValue < long.MaxValue) {
                return Convert.ToInt64(maxValue);
            } else {
                return maxValue;
            }
        }
    }
}
