/*
 * Implements an expression function that fills a Word report template with key/value contents and
 * returns the document as a byte array. Unlike its sibling functions, it reads its arguments
 * through the base class's typed getMandatoryParameter helpers, which deliver the key array
 * already typed as strings. It then validates the arguments and pairs keys with values by index.
 * Finally it builds a WordReport on a DynamicWordReportsContext holding the application settings.
 * Failures while building the report are rewrapped with the function name.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicWordReports;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /**
     * <summary>
     * Provides function DynamicWordReport() for retrieving dynamic word report as file contents
     * </summary>
     */
    public class dynamicwordreport : ExpressionFunctionBase
    {

        public dynamicwordreport(
            IFunctionArguments args,
            IContextManager context,
            IDictionary<string, object> contextArguments)
                : base(args, context, contextArguments, 3, 3) { }

        public override object evaluate()
        {
            // Get Parameters
            string templateName = getMandatoryParameter<string>(0);
            if (string.IsNullOrEmpty(templateName))
            {
                throw new Exception("Template name is missing in function DynamicWordReport.");
            }
            // Keys arrive as strings directly, so no separate conversion step is needed as in the
            // sibling functions.
            string[] keyArr = getMandatoryArrayParameter<string>(1);
            object[] valueArr = getMandatoryArrayParameter<object>(2);
            if (keyArr == null || keyArr.Length == 0)
            {
                throw new Exception("Keys must not be empty in function DynamicWordReport");
            }
            if (valueArr == null || valueArr.Length == 0)
            {
                throw new Exception("Values must not be empty in function DynamicWordReport");
            }
            // Values are matched to keys by position, so both arrays must have the same length.
            if (keyArr.Length != valueArr.Length)
            {
                throw new Exception("Keys count doesn't match values count in function DynamicWordReport");
            }

            Dictionary<string, object> dynamicContents = new Dictionary<string, object>();
            for (int i = 0; i < keyArr.Length; i++)
            {
                // A repeated key keeps the last value assigned to it.
                dynamicContents[keyArr[i]] = valueArr[i];
            }

            Dictionary<string, string> applicationSettings = context.getApplicationSettings();

            DynamicWordReportsContext wordReportContext = null;
            try
            {
                wordReportContext =
                    new DynamicWordReportsContext(applicationSettings, null);
                // The report is disposed after its bytes are read, even when reading them fails.
                using (WordReport wr = new WordReport(templateName, null, null, dynamicContents, wordReportContext))
                {
                    return wr.getContentAsByteArray();
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Error occurred in function DynamicWordReport", ex);
            }
        }

    }

}
