/*
 * Builds a DataArray of count integers starting at start and stepping by increment. For example,
 * 10, 5, 3 gives 10, 15, 20, and a count of zero or less gives an empty array.
 */
using System.Collections.Generic;
using System.Linq;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
	public class generatenumberarray : ExpressionFunctionBase
	{
		public generatenumberarray(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 3, 3)
		{
		}

		public override object evaluate()
		{
			int start = getMandatoryParameter<int>(0, false, true);
			int increment = getMandatoryParameter<int>(1, false, true);
			int count = getMandatoryParameter<int>(2, false, true);
			IList<object> returnValues = new List<object>();

			for (int i = 0; i < count; i++) returnValues.Add(start + i * increment);
			return new DataArray(returnValues.ToArray());
		}
	}
}
