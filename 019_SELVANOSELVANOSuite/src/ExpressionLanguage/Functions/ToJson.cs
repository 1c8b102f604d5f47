/*
 * Passes its single evaluated argument to the shared convertToJSON helper and returns its result;
 * all conversion rules live in that helper.
 */
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class tojson : ExpressionFunctionBase
    {
        public tojson(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            return QPRWSECommonFunctions.convertToJSON(getMandatoryParameter(0, true));
        }
    }
}
