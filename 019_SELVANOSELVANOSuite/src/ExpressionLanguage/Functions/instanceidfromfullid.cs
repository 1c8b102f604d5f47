/*
 * Extracts the fourth dot-separated segment of an identifier string and returns an empty string
 * when there are fewer than four segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System.ServiceModel;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // InstanceIdFromFullId

    public class instanceidfromfullid : ExpressionFunctionBase {

        public instanceidfromfullid(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1){}

        public override object evaluate() {
            string fullId = getMandatoryParameter<string>(0, false, true);
            string[] splitted = fullId.Split('.');
            // For example, "a.b.c.d.e" splits into five parts and yields "d", while "a.b.c" yields
            // "". Empty segments count as parts too, so "a..c.d" also yields "d".
            if (splitted != null && splitted.Count() > 3) {
                return splitted[3];
            }
            return "";
        }

    }
}
