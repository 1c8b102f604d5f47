/*
 * Expression function that takes one template name and returns whether the file store of the
 * current DynamicWebViewsContext holds a file by that name, without reading the file.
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
    public class existstemplate : ExpressionFunctionBase
    {
        public existstemplate(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        {
        }

        /// <summary>
        /// Returns whether the given template exists
        /// </summary>
        public override object evaluate()
        {
            // The argument at index 0 is the only one read, matching the 1, 1 passed to the base
            // constructor.
            string templateName = getMandatoryParameter<string>(0, false, false);
            // The cast throws InvalidCastException if the function is evaluated under any other
            // context type.
            return ((DynamicWebViewsContext)context).getFileStore().existsFile(templateName);
        }
    }
}
