/*
 * Adds a possibly fractional number of milliseconds to a date and returns the new date.
 * DateTime.MinValue as input stands for no date and gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class addmilliseconds : ExpressionFunctionBase
    {
        public addmilliseconds(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 2) { }

        public override Object evaluate()
        {
            DateTime date = getMandatoryParameter<DateTime>(0, true, true);
            if (date == DateTime.MinValue)
                return null;
            double milliseconds = getMandatoryParameter<double>(1, false, true);
            // Negative values move back in time, and a result outside the DateTime range makes
            // AddMilliseconds throw.
            return date.AddMilliseconds(milliseconds);
        }
    }
}
