/*
 * Reads an application setting by key from the context, passing along an optional default for when
 * the setting is missing. Keys on a fixed blocked list are refused.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class applicationsetting : ExpressionFunctionBase
    {
        /// <summary>
        /// Keys listed here make the function throw before the context is asked for any value.
        /// </summary>
        private static List<String> RESTRICTED_SETTINGS = new List<string>()
        {
            "password"
        };

        public applicationsetting(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2) { }

        public override object evaluate()
        {
            string key = getMandatoryParameter<string>(0, false, false);

            if(RESTRICTED_SETTINGS.Contains(key))
            {
                throw new Exception("Getting setting \"" + key + "\" is not allowed");
            }


            // Without a second parameter the default is null.
            string defaultValue = getOptionalParameter<string>(1, null, true, true);

            return this.context.getOptionalApplicationSetting(key, defaultValue);
        }
    }
}
