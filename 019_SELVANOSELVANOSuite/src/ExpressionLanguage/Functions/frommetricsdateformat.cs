/*
 * Converts a numeric day count into a UTC DateTime measured from the fixed origin built in
 * evaluate.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class frommetricsdateformat : ExpressionFunctionBase
    {

        public frommetricsdateformat(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        {

        }

        public override Object evaluate()
        {
            double value = getMandatoryParameter<double>(0, true, true);

            DateTime origo = new DateTime(1900, 1, 1,0,0,0, DateTimeKind.Utc).ToUniversalTime();
            // The value is shifted back by two days, and any fraction becomes time of day: 2 gives
            // the origin itself, and 3.25 gives one day and six hours after it.
            return origo.AddDays(value - 2).ToUniversalTime();

        }
    }
}
