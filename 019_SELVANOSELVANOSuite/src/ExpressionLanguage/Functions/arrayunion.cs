/*
 * Has two modes, chosen by whether a non-null second array is present. With one, the two arrays
 * are combined by DataArray.union. Without one, the single parameter must be an array of arrays,
 * which are concatenated in order into one flat array.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arrayunion : ExpressionFunctionBase
    {
        public arrayunion(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

        public override Object evaluate()
        {
            DataArray arr1 = getMandatoryArrayParameter(0, true);
            DataArray arr2 = getOptionalArrayParameter(1, false);

            // A second parameter that is given but null also falls through to flattening the first
            // array.
            if (arr2 != null)
            {
                // If only the first array is null, the second is returned as is.
                if (arr1 == null)
                {
                    return arr2;
                }
                if (arr2 == null)
                {
                    return arr1;
                }

                return arr1.union(arr2);
            }

            // map
            DataArray resultArr = arr1;

            // Null or empty input flattens to an empty array, not to null.
            if (resultArr == null || resultArr.count() == 0)
            {
                return new DataArray();
            }

            List<object> result = new List<object>();
            if (!resultArr.containsOnlyDatatype<DataArray>())
                throw new Exception("Provided array must contain only arrays");

            // Null or empty inner arrays add nothing, and duplicates are kept: [[1, 2], [2, 3]]
            // gives [1, 2, 2, 3].
            foreach (DataArray dArr in resultArr.getData())
            {
                if (dArr != null && dArr.count() > 0)
                {
                    foreach (object o in dArr.getData())
                    {
                        result.Add(o);
                    }
                }
            }
            return new DataArray(result);
        }
    }
}
