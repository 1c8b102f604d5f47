// isnull(object)
// Returns TRUE if the referring field contains a null value, otherwise it returns FALSE.

using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class isnull : ExpressionFunctionBase
    {
        /// <summary>
        /// Takes exactly one argument of any type.
        /// </summary>
        public isnull(IFunctionArguments args,
            IContextManager context,
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1) { }

        public override object evaluate()
        {
            // Always returns a boolean, never null.
            object obj = getMandatoryParameter(0, true);

            return obj == null;
        }
    }
}
