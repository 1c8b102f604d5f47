/*
 * Generates an ordered DataArray of timestamps from the first parameter to the second, stepping by
 * the period named in the third: year, halfyear, third, quarter, month, or custom with a TimeSpan
 * fourth parameter. Calendar periods snap the start down to the first day of its period and yield
 * UTC values. Each loop keeps stepping while the current value is before the end, so the last
 * value is the first one at or past the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class generatetimestamparray : ExpressionFunctionBase
    {
        /// <summary>
        /// Accepted period names; the check below is case-sensitive, so "Month" is rejected.
        /// </summary>
        private string[] types = { "year", "halfyear", "third", "quarter", "month", "custom" };

        public generatetimestamparray(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 4)
        { }

        public override object evaluate()
        {
            DateTime first = this.getMandatoryParameter<DateTime>(0, false, true);
            DateTime last = this.getMandatoryParameter<DateTime>(1, false, true);
            if (last < first) throw new Exception("End timestamp cannot be earlier than start timestamp");

            string part = this.getMandatoryParameter<string>(2, false, false);
            if (!types.ToList().Contains(part))
                throw new Exception("Generating type is not valid. It must be one of following: " + string.Join(", ", types));

            List<object> retValues = new List<object>();

            if (part == "custom")
            {
                if (getParametersCount() < 4)
                    throw new Exception("If type is \"equal\" the fourth parameter, which is the increment (type is timespan) must be provided");

                TimeSpan increment = this.getMandatoryParameter<TimeSpan>(3, false, true);
                // A zero or negative increment would never reach the end, so the loop below would
                // not stop.
                if (increment.Ticks <= 0)
                    throw new Exception("Increment must be positive timespan");

                // For example, 00:00 to 01:00 by 25 minutes gives 00:00, 00:25, 00:50 and 01:15,
                // and equal endpoints give only the start.
                DateTime current = first;
                retValues.Add(first);

                while (current < last)
                {
                    current = current.Add(increment);
                    retValues.Add(current);
                }
            }
            else if (part == "year")
            {
                // We add year minus one for start and end, as number of years shownn inside x-axis are calculated years - 1. Same applies to other increments
                for (int i = first.Year - 1; i < last.Year; i++)
                {
                    // Starts one year before the first year and stops at the year before the last,
                    // so 2020 to 2022 gives 1 January of 2019, 2020 and 2021.
                    retValues.Add(new DateTime(i, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                }
            }
            else if (part == "halfyear")
            {
                // (month + 5) % 6 is the offset into the half year, snapping to January or July:
                // August gives 13 % 6 = 1, so 8 - 1 = 7, and 2020-08-15 to 2021-02-01 yields July
                // 2020, January 2021 and July 2021.
                DateTime currentHalfYear = new DateTime(first.Year, first.Month - ((first.Month + 5) % 6), 1, 0, 0, 0, DateTimeKind.Utc);
                retValues.Add(currentHalfYear);

                while (currentHalfYear < last)
                {
                    currentHalfYear = currentHalfYear.AddMonths(6);
                    retValues.Add(currentHalfYear);
                }
            }
            else if (part == "third")
            {
                // Snaps to January, May or September: June gives (6 + 3) % 4 = 1, so month 5.
                DateTime currentThird = new DateTime(first.Year, first.Month - ((first.Month + 3) % 4), 1, 0, 0, 0, DateTimeKind.Utc);
                retValues.Add(currentThird);

                while (currentThird < last)
                {
                    currentThird = currentThird.AddMonths(4);
                    retValues.Add(currentThird);
                }
            }
            else if (part == "quarter")
            {
                // Snaps to January, April, July or October: December gives (12 + 2) % 3 = 2, so
                // month 10.
                DateTime currentQuarter = new DateTime(first.Year, first.Month - ((first.Month + 2) % 3), 1, 0, 0, 0, DateTimeKind.Utc);
                retValues.Add(currentQuarter);

                while (currentQuarter < last)
                {
                    currentQuarter = currentQuarter.AddMonths(3);
                    retValues.Add(currentQuarter);
                }
            }
            else if (part == "month")
            {
                DateTime currentMonth = new DateTime(first.Year, first.Month, 1, 0, 0, 0, DateTimeKind.Utc);
                retValues.Add(currentMonth);

                while (currentMonth < last)
                {
                    currentMonth = currentMonth.AddMonths(1);
                    retValues.Add(currentMonth);
                }
            }

            return new DataArray(retValues.ToArray());
        }
    }
}
