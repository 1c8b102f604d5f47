/*
 * Builds a DataArray from its parameters in the order given. With no parameters the result is an
 * empty array.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage.Data;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class array : ExpressionFunctionBase
    {
        public array(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 0, int.MaxValue) { }

        public override object evaluate()
        {
            DataArray arr = new DataArray();
            for (int i = 0; i < getParametersCount(); i++)
            {
                // Parameters are added one by one, so index i of the array holds parameter i.
                arr.add(getMandatoryParameter(i, true));
            }
            return arr;
        }
    }
}
