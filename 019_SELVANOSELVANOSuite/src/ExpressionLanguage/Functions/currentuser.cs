/*
 * Reads one attribute of the object reached by [UM].currentuser, or its id when no argument is
 * given. The expression engine evaluates a QueryObjectsFirstAttribute expression with the
 * attribute name passed in as the variable attribute, and the result is returned as a string.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class currentuser : ExpressionFunctionBase
	{
		public currentuser(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, 1) { }
		
		public override object evaluate()
		{
			string attribute = this.getOptionalParameter<string>(0, "id", false, false);
			Dictionary<string, object> vars = new Dictionary<string, object>();
			vars.Add("attribute", attribute);
			return context.getExpressionEngine().evaluateExpression<string>("QueryObjectsFirstAttribute('[UM].currentuser', '', '', [attribute], '')", vars);
		}
	}
}
