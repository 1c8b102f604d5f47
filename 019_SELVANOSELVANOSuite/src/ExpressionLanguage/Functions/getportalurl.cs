/*
 * Asks the web services client for a portal URL built from a model id, a relation and an optional
 * portal value. A null relation is sent as an empty string, and the portal value defaults to
 * empty.
 */
using System.Collections.Generic;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class getportalurl : ExpressionFunctionBase
	{
		public getportalurl(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 2, 3)
		{
		}

		public override object evaluate()
		{
			string modelId = getMandatoryParameter<string>(0, false, false);
			string relation = getMandatoryParameter<string>(1, true, true);
			if (relation == null) relation = "";
			string portalToAppend = getOptionalParameter<string>(2, "", false, true);

			return context.getWebServicesClient().getPortalUrl(modelId, relation, portalToAppend);
		}
	}
}
