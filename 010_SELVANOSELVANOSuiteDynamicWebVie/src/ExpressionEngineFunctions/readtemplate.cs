/*
 * Expression function that takes one template name and returns that file's whole text from the
 * file store of the current DynamicWebViewsContext, with no tags parsed and no parameters
 * substituted, unlike building a TemplateFile.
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
    public class readtemplate : ExpressionFunctionBase
    {
        public readtemplate(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        {
        }

        /// <summary>
        /// Returns the contents of the given template
        /// </summary>
        public override object evaluate()
        {
            string templateName = getMandatoryParameter<string>(0, false, false);
            // The cast throws InvalidCastException if the function is evaluated under any other
            // context type.
            return ((DynamicWebViewsContext)context).getFileStore().getFileAsString(templateName);
        }
    }
}
