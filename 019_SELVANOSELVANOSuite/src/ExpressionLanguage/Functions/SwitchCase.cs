using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class switchcase : ExpressionFunctionBase
    {
        // SwitchCase(input1, case1, result1, case2, result2, ..., else)
        public switchcase(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 3, Int32.MaxValue)
        {
        }

        public override object evaluate()
        {
            // The count must be even: input, case/result pairs, then else. The base allows 3, so
            // the smallest call accepted here has 4.
            if ((getParametersCount() % 2) == 1)
            {
                throw new Exception("Number of parameters don't match - it must be an equal number (4, 6, 8, ...)");
            }

            // Parameters

            // Evaluate input object
            object inputObject = getMandatoryParameter<object>(0, false, true);

            // Cases are compared in order and the first match wins. The loop stops before the last
            // parameter, which is the else value.
            for (int i = 1; i < getParametersCount() - 1; i += 2)
            {
                // Check if input object match with one of the case parameters
                if (QPRWSECommonFunctions.compareObjects(inputObject, getMandatoryParameter<object>(i, true, true)) == 0)
                {
                    // When a case is matched, return directly from the function with the result parameter
                    return getMandatoryParameter<object>(i + 1, true, true);
                }
            }

            // No cases matched, return the else parameter
            return getMandatoryParameter<object>(getParametersCount() - 1, true, true);
        }
    }
}
