/*
 * Returns the day of the month, 1 to 31, of a DateTime as an int, or null when the input equals
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class getday : ExpressionFunctionBase
	{
		public getday(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 1, 1)
		{
		}

		public override object evaluate()
		{
			DateTime time = getMandatoryParameter<DateTime>(0, true, true);
			if (time == DateTime.MinValue)
				return null;

			return time.Day;
		}
	}
}
