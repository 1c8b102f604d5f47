/*
 * Returns the character count of a string argument, counted in UTF-16 code units as string.Length
 * does.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // Length
    public class length : ExpressionFunctionBase {

        public length(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1){}

        public override object evaluate() {
            string str = getMandatoryParameter<string>(0, true, true);
            if (str == null) {
                // A missing string counts as zero characters rather than raising an error.
                return 0;
            }
            return str.Length;
        }
    }
}
