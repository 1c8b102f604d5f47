/*
 * Converts a date to a fractional count of days since 1 January 1900 UTC, plus 2. The empty date
 * DateTime.MinValue returns null.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class tometricsdateformat : ExpressionFunctionBase
    {
        public tometricsdateformat(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            // Convert date to metrics format which is DateTime value measured in fractional days since 01-01-1900.

            // Parameter
            object date = getMandatoryParameter<DateTime>(0, true, true);
            if ((DateTime)date == DateTime.MinValue) return null;

            DateTime modelStartTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToUniversalTime();
            // DateTime subtraction ignores Kind, so 1900-01-03 12:00 gives 2.5 days, and adding 2
            // makes 4.5.
            return (((DateTime)date) - modelStartTime).TotalDays + 2;
        }
    }
}
