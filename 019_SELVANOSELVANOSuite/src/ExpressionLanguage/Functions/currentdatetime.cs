/*
 * Returns the current time in UTC; ToUniversalTime leaves a UTC value such as DateTime.UtcNow
 * unchanged.
 */
using System;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class currentdatetime : ExpressionFunctionBase
	{
		public currentdatetime(IFunctionArguments args, SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, System.Collections.Generic.IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, 0) { }
		
		public override object evaluate()
		{
			return DateTime.UtcNow.ToUniversalTime();
		}
	}
}
