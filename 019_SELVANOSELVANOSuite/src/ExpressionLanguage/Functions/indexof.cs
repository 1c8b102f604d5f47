/*
 * Returns the position of a substring, searching from an optional start index, using a
 * culture-sensitive comparison. It returns -1 when either string is null or the start lies past
 * the end, and a negative start throws; "abcabc", "c", 3 gives 5.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;
using System;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class indexof : ExpressionFunctionBase
	{
		public indexof(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 2, 3)
		{
		}

		public override object evaluate()
		{
			string str = getMandatoryParameter<string>(0, true, true);
			if (str == null) 
				return -1;
			string substr = getMandatoryParameter<string>(1, true, true);
			if (substr == null) 
				return -1;
			int startIndex = getOptionalParameter<int>(2, 0, false, true);
			if (startIndex < 0)
				throw new Exception("Start index must not be a negative number in IndexOf");
			if (startIndex > str.Length) return -1;

			return str.IndexOf(substr, startIndex);
		}
	}
}
