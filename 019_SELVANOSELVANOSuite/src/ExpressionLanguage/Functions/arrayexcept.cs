using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arrayexcept : ExpressionFunctionBase
    {
        public arrayexcept(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override Object evaluate()
        {
            DataArray arr1 = getMandatoryArrayParameter(0, true);
            DataArray arr2 = getMandatoryArrayParameter(1, true);

            // A null first array gives null, as nothing is left to take from; a null second array
            // gives back the first unchanged.
            if (arr1 == null)
            {
                return null;
            }
            if (arr2 == null)
            {
                return arr1;
            }

            return arr1.except(arr2);
        }
    }
}
