/*
 * Reports whether a string parses as a double under the invariant culture, returning a boolean
 * rather than the number.
 */
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // IsNumeric
    public class isnumeric : ExpressionFunctionBase {
        public isnumeric(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1){}

        public override object evaluate() {
            string str = getMandatoryParameter<string>(0, true, true);
            double d;
            // NumberStyles.Any allows whitespace, signs, thousands separators, exponents and
            // parentheses. So "1,234.5" gives true and "12abc" gives false, and a null string
            // makes TryParse return false.
            return double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d);

        }
    }
}
