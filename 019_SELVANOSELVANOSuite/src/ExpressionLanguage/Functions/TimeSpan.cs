/*
 * Builds a TimeSpan from a number of days plus optional hours, minutes, seconds and milliseconds,
 * each of which defaults to 0.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class timespan : ExpressionFunctionBase
    {
        public timespan(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 5)
        {
        }

        public override object evaluate()
        {
            // Days
            int days = getMandatoryParameter<int>(0, false, true);
            // Optional parameters
            int hours = getOptionalParameter<int>(1, 0, false, true);
            int minutes = getOptionalParameter<int>(2, 0, false, true);
            int seconds = getOptionalParameter<int>(3, 0, false, true);
            int milliseconds = getOptionalParameter<int>(4, 0, false, true);

            // The constructor adds all parts into one total, so (0, 25) gives one day and one hour
            // and negative parts subtract. A total outside the TimeSpan range throws.
            return new TimeSpan(days, hours, minutes, seconds, milliseconds);
        }
    }
}
