/*
 * Escapes a string for HTML with WebUtility.HtmlEncode, so "a<b" becomes "a&lt;b"; null and empty
 * strings are returned as they are.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;
using System.Net;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class htmlencode : ExpressionFunctionBase
	{
		public htmlencode(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 1, 1)
		{
		}

		public override object evaluate()
		{
			string str = getMandatoryParameter<string>(0, true, true);
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}
			return WebUtility.HtmlEncode(str);
		}
	}
}
