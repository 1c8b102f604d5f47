/*
 * Expression function with no arguments that returns the inputParameters dictionary of the
 * template being built, that is, the values it was called with, not the names later declared by
 * tags.
 */
using System.Collections;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.ExpressionLanguage.Functions;
using SELVANO.SELVANOSuite.WebServicesExtensions.ExpressionEngineFunctions;
using SELVANO.SELVANOSuite.DynamicWebViews;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWebViews.ExpressionEngineFunctions
{
    public class templateparameters : ExpressionFunctionBase
    {
        public templateparameters(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 0, 0)
        {
        }

        /// <summary>
        /// Returns the input parameters of the current template
        /// </summary>
        public override object evaluate()
        {
            // The dictionary object itself is returned, so changes made to it reach the running
            // template.
            return ((DynamicWebViewsContext)context).currentTemplate.inputParameters;
        }
    }
}
