/*
 * Adds a TimeSpan to a date and returns the sum. DateTime.MinValue is treated as no date and gives
 * null instead of a shifted minimum.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class addtimespan : ExpressionFunctionBase
    {
        public addtimespan(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override Object evaluate()
        {
            DateTime date = getMandatoryParameter<DateTime>(0, true, true);
            if (date == DateTime.MinValue)
                return null;
            TimeSpan timespan = getMandatoryParameter<TimeSpan>(1, false, true);
            // A negative span moves the date back.
            return date.Add(timespan);
        }
    }
}
