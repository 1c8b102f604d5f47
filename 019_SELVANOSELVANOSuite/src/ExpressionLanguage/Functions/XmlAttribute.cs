/*
 * Reads the value of one attribute of an XElement by name. When the attribute is absent it returns
 * the optional default, which is "" if none is given.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class xmlattribute : ExpressionFunctionBase
    {
        public xmlattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, 3)
        {
        }

        public override object evaluate()
        {
            // Parameters
            XElement xElem = getMandatoryParameter<XElement>(0, false, true);
            string xAttributeName = getMandatoryParameter<string>(1, false, false);
            string xDefaultValue = getOptionalParameter<string>(2, "", false, true);

            // The string converts to an XName with no namespace, so an attribute that lives in a
            // namespace is not found by its local name alone.
            XAttribute xAttribute = xElem.Attribute(xAttributeName);
            if (xAttribute == null) return xDefaultValue;
            return xAttribute.Value;
        }
    }
}
