/*
 * Sorts a DataSet using a sort specification string handed to DatasetComparer, and returns the
 * sorted DataSet produced by ds.copy().
 */
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ScriptLanguage;

using System.Collections;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class sortby:ExpressionFunctionBase
    {
        public sortby(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            DataSet ds = getMandatoryParameter<DataSet>(0, true, true);
            // A null DataSet returns null before the comparer is built.
            if (ds == null) return null;
            DatasetComparer dsc = new DatasetComparer(getMandatoryParameter<string>(1, false, false));
            DataSet newDS = ds.copy();
            // The sort is applied to the object returned by copy(), not to ds itself.
            newDS.sort(dsc);
            return newDS;
        }
    }
}
