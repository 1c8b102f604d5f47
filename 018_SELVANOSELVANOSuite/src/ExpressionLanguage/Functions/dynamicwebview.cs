/*
 * Implements an expression function that renders a web view template with positional key/value
 * contents and returns the rendered contents. evaluate validates the template name, key array and
 * value array, then pairs keys with values by index. It takes a FileStore from the current HTTP
 * application state under "filestore" and builds a DynamicWebViewsContext from it and the
 * application settings. It then opens a TemplateFile and returns its contents. Outside an HTTP
 * request HttpContext.Current is null, so the lookup fails inside the try and surfaces as the
 * wrapped error.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicWebViews;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /**
     * <summary>
     * Provides function DynamicWebView(templateName, keysArray, valuesArray) for producing dynamic web views
     * </summary>
     */
    public class dynamicwebview : ExpressionFunctionBase
    {

        public dynamicwebview(
            IFunctionArguments args,
            IContextManager context, 
            IDictionary<string, object> contextArguments)
                : base(args, context, contextArguments, 3, new string[] { "string", "object[]", "object[]" }, false) { }

        public override object evaluate()
        {
            // Get Parameters
            string templateName = (string)((object[])this.parameters)[0];
            // A null or empty template name stops evaluation before any context is built.
            if (string.IsNullOrEmpty(templateName)) {
                throw new Exception("Template name is missing in function DynamicWebView.");
            }
            string[] keyArr = ExpressionFunctionBase.convertObjectArrayToStringArray((object[])((object[])this.parameters)[1]);
            object[] valueArr = (object[])((object[])this.parameters)[2];
            if (keyArr == null || keyArr.Length == 0) {
                throw new Exception("Keys must not be empty in function DynamicWebView");
            }
            if (valueArr == null || valueArr.Length == 0) {
                throw new Exception("Values must not be empty in function DynamicWebView");
            }
            // Values are paired with keys by index, so unequal counts are rejected instead of
            // silently dropping entries.
            if (keyArr.Length != valueArr.Length) {
                throw new Exception("Keys count doesn't match values count in function DynamicWebView");
            }

            Dictionary<string, object> dynamicContents = new Dictionary<string, object>();
            for (int i = 0; i < keyArr.Length; i++)
            {
                // A duplicate key is overwritten, so the later value wins.
                dynamicContents[keyArr[i]] = valueArr[i];
            }

            Dictionary<string, string> applicationSettings = context.getApplicationSettings();

            try
            {
                // The store comes from application-wide state, so every call uses the same
                // instance registered under "filestore".
                FileStore filestore = (FileStore)HttpContext.Current.Application["filestore"];
                DynamicWebViewsContext wvContext = 
                    new DynamicWebViewsContext(
                            applicationSettings,
                            filestore);
                // The template file is disposed as soon as its contents have been read and
                // returned.
                using (TemplateFile tfile = new TemplateFile(templateName, null, dynamicContents, wvContext))
                {
                    return tfile.getContents();
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so the template error is
                // still visible to the caller.
                throw new Exception("Error occurred in function DynamicWebView", ex);
            }
        }
      
    }

}
