/*
 * Subtracts a time span from a date and returns the result converted to UTC.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class subtracttimespan : ExpressionFunctionBase
    {
        public subtracttimespan(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2)
        {
        }

        public override object evaluate()
        {
            // Parameters
            DateTime dt = getMandatoryParameter<DateTime>(0, true, true);
            // DateTime.MinValue serves as the empty date and yields null rather than a shifted
            // value.
            if (dt == DateTime.MinValue)
                return null;
            TimeSpan ts = getMandatoryParameter<TimeSpan>(1, true, true);

            // ToUniversalTime treats a date of Unspecified kind as local time when converting it.
            return dt.Subtract(ts).ToUniversalTime();
        }
    }
}
