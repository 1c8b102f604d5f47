/*
 * Passes its one string argument to getLog on the context's logger and returns that call's result
 * as the function value, with no conversion or null handling.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	/* Function that retrieves SELVANO SELVANOSuite log */
	public class getlog : ExpressionFunctionBase
    {
        public getlog(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        { }

		public override object evaluate()
        {
			string toBeReturned = getMandatoryParameter<string>(0, false, false);
            return context.getLogger().getLog(toBeReturned);
        }
	}
}
