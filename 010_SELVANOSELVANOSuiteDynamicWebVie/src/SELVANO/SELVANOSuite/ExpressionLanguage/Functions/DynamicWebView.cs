/*
 * Expression function that builds a template from a name, an array of parameter names and a
 * matching array of values, and returns the processed text. The arrays are paired by position into
 * a dictionary. The template runs in a new DynamicWebViewsContext built from the caller's
 * application settings and file store, so the caller's currentTemplate is left as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.ExpressionLanguage.Functions;

using SELVANO.SELVANOSuite.WebServicesExtensions.ExpressionEngineFunctions;
using SELVANO.SELVANOSuite.DynamicWebViews;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class dynamicwebview : ExpressionFunctionBase
    {
        public dynamicwebview(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3)
        {
        }

        /// <summary>
        /// Returns the contents of the given template processed with the given parameters
        /// </summary>
        public override object evaluate()
        {
            string templateName = getMandatoryParameter<string>(0, false, false);

            string[] parameterNames = getMandatoryArrayParameter<string>(1, false, false);
            object[] parameterValues = getMandatoryArrayParameter<object>(2, false, true);// arrays must be passed as non array to evaluate all items separately in array. Otherwise arrays would be evaluated as a whole.

            // Null arrays are treated as empty, so a template can be called with no parameters.
            if (parameterNames == null) parameterNames = new string[] { };
            if (parameterValues == null) parameterValues = new object[] { };

            // Mismatched lengths are rejected rather than dropping extra names or values.
            if (parameterNames.Length != parameterValues.Length)
            {
                throw new Exception("Keys count doesn't match values count in function DynamicWebView");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i < parameterNames.Length; i++)
            {
                // Indexer assignment means a repeated name keeps its last value instead of
                // throwing.
                parameters[parameterNames[i]] = parameterValues[i];
            }

            DynamicWebViewsContext webViewsContext = new DynamicWebViewsContext(context.getApplicationSettings(), context.getFileStore());
            // All processing happens inside the TemplateFile constructor; getContents only returns
            // the result.
            using (TemplateFile templateFile = new TemplateFile(templateName, null, parameters, webViewsContext))
            {
                return templateFile.getContents();
            }
        }
    }
}
