/*
 * Returns the first index whose element Equals the search value, or -1 when the array is null or
 * nothing matches; a null search value finds the first null element.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Collections.Generic;
using System;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class indexofinarray : ExpressionFunctionBase
    {
        public indexofinarray(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2)
        { }

        public override object evaluate()
        {
            object[] array = getMandatoryArrayParameter<object>(0, true, true);
            object findIndexOf = getMandatoryParameter(1, true);
            if (array == null) return -1;
            return array.ToList().IndexOf(findIndexOf);
        }
    }
}
