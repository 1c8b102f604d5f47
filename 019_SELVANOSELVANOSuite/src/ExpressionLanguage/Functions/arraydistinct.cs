/*
 * Returns the array's distinct items through DataArray.distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraydistinct : ExpressionFunctionBase
    {
        public arraydistinct(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

        public override Object evaluate()
        {
            DataArray arr = getMandatoryArrayParameter(0, true);

            // A null array passes through as null instead of raising an error.
            if (arr == null)
            {
                return null;
            }
            return arr.distinct();
        }
    }
}
