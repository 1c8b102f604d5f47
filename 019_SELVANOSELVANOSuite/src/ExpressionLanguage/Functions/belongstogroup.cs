/*
 * Answers whether the current user belongs to a group with the given name, by querying the web
 * services client for the user's groups filtered on that name. A null or empty name gives false
 * without any query.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using SELVANOWebServiceTypes = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class belongstogroup : ExpressionFunctionBase
    {
        public belongstogroup(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1) { }

        public override object evaluate()
        {
            String name = getMandatoryParameter<string>(0, true, true);
            if (string.IsNullOrEmpty(name))
                return false;

            // The name goes inside the quoted filter escaped; membership means at least one
            // group is returned.
            SELVANOWebServiceTypes.ResultSet result = context.getWebServicesClient().queryObjects("[UM].currentuser.groups", "name=\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"", "", "", "");

            // A null result or a null child list counts as no membership.
            return result != null && result.ChildElements != null && result.ChildElements.Length > 0;
        }
    }
}
