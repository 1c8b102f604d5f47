/*
 * Shifts a date by a whole number of months. DateTime.MinValue serves as the no-date marker and
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class addmonths : ExpressionFunctionBase
    {
        public addmonths(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override Object evaluate()
        {
            DateTime date = getMandatoryParameter<DateTime>(0, true, true);
            if (date == DateTime.MinValue)
                return null;
            int months = getMandatoryParameter<int>(1, false, true);
            // AddMonths clamps the day to the target month's length, so day 31 moved into a 30-day
            // month lands on day 30.
            return date.AddMonths(months);
        }
    }
}
