/*
 * Expression function with no arguments that returns the file-name part of the name of the
 * template being built, read from currentTemplate on the DynamicWebViewsContext.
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

namespace SELVANO.SELVANOSuite.DynamicWebViews.ExpressionEngineFunctions
{
    public class templatename : ExpressionFunctionBase
    {
        public templatename(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 0, 0)
        {
        }

        /// <summary>
        /// Returns the name of the current template without its path
        /// </summary>
        public override object evaluate()
        {
            string templateName = ((DynamicWebViewsContext)context).currentTemplate.templateName;
            // Backslashes become forward slashes only for the search, and both are one character
            // long, so the index also fits the original string. Example: "reports\menu/main.html"
            // gives index 12 and returns "main.html".
            int lastSlashPosition = templateName.Replace("\\", "/").LastIndexOf("/");
            // A name with no separator is returned whole.
            if (lastSlashPosition == -1) return templateName;

            return templateName.Substring(lastSlashPosition + 1);
        }
    }
}
