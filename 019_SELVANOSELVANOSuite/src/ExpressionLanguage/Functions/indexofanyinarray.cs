/*
 * Returns the array index of the first search value that is found, trying search values in their
 * own order rather than array order: array [x, y, z] with search [z, x] gives 2. Matching uses
 * Equals, so a boxed 1 and 1.0 differ, and a null array gives -1.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;
using System;
using System.Linq;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class indexofanyinarray : ExpressionFunctionBase
	{
		public indexofanyinarray(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
			: base(args, context, contextArguments, 2, 2)
		{
		}

		public override object evaluate()
		{
			object[] array = getMandatoryArrayParameter<object>(0, true, true);
			object[] findIndexOfAny = getMandatoryArrayParameter<object>(1, true, true);

			if (array == null || findIndexOfAny == null) 
				return -1;
			List<object> objs = array.ToList();

			// We return the index of the first searched value that is found in the array
			for (int i = 0; i < findIndexOfAny.Length; i++)
			{
				int index = objs.IndexOf(findIndexOfAny[i]);
				if (index > -1)
					return index;
			}
			return -1;
		}
	}
}
