/*
 * Returns the current web services session id as text and takes no parameters. It gives an empty
 * string rather than null when there is no context, no web services client or no session id, so
 * callers always receive a string.
 */
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class getsessionid : ExpressionFunctionBase
    {
        public getsessionid(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, 0)
        {
        }

        public override object evaluate()
        {
            if (context != null && context.getWebServicesClient() != null)
            {
                string sessionId = context.getWebServicesClient().getSessionId();
                if (sessionId == null) sessionId = "";
                return sessionId;
            }
            return "";
        }
    }
}
