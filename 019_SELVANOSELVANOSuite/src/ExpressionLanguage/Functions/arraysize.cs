/*
 * Gives the number of items in an array through DataArray.count.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraysize : ExpressionFunctionBase
    {
        public arraysize(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

        public override Object evaluate()
        {
            DataArray arr = getMandatoryArrayParameter(0, true);

            if (arr == null)
            {
                // -1 can never be a count, so a null array stays distinguishable from any real
                // array.
                return -1;
            }

            return arr.count();
        }
    }
}
