/*
 * Implements an expression function that fills an Excel workbook template with key/value contents
 * and returns the finished workbook as a byte array. evaluate reads three parameters: a template
 * name, a key array and a value array. It validates them and pairs keys with values by position
 * into a dictionary. It then hands that dictionary to an ExcelWorkbook, built on a
 * DynamicExcelReportsContext that holds the application settings and no file store. Failures while
 * building the workbook are rewrapped with the function name.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.DynamicExcelReports;
using SELVANO.SELVANOSuite.WebServicesExtensions;


namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /**
     * <summary>
     * Provides function DynamicExcelReport() for retrieving dynamic excel report as file contents
     * </summary>
     */
    public class dynamicexcelreport : ExpressionFunctionBase
    {

        /// <summary>
        /// Declares exactly three arguments to the base class, typed string, object[] and object[].
        /// </summary>
        public dynamicexcelreport(
            IFunctionArguments args,
            IContextManager context,
            IDictionary<string, object> contextArguments)
                : base(args, context, contextArguments, 3, new string[] { "string", "object[]", "object[]" }, false) { }

        public override object evaluate()
        {
            // Get Parameters
            string templateName = (string)((object[])this.parameters)[0];
            if (string.IsNullOrEmpty(templateName))
            {
                throw new Exception("Template name is missing in function DynamicExcelReport.");
            }
            // Keys are converted to strings, while values keep whatever types the caller supplied.
            string[] keyArr = ExpressionFunctionBase.convertObjectArrayToStringArray((object[])((object[])this.parameters)[1]);
            object[] valueArr = (object[])((object[])this.parameters)[2];
            if (keyArr == null || keyArr.Length == 0)
            {
                throw new Exception("Keys must not be empty in function DynamicExcelReport");
            }
            if (valueArr == null || valueArr.Length == 0)
            {
                throw new Exception("Values must not be empty in function DynamicExcelReport");
            }
            // Lengths must match because values are paired with keys by index, so the loop below
            // never reads past either array.
            if (keyArr.Length != valueArr.Length)
            {
                throw new Exception("Keys count doesn't match values count in function DynamicExcelReport");
            }

            Dictionary<string, object> dynamicContents = new Dictionary<string, object>();
            for (int i = 0; i < keyArr.Length; i++)
            {
                // Indexer assignment means a repeated key keeps its last value: keys ["a","a"]
                // with values [1,2] give {"a": 2}.
                dynamicContents[keyArr[i]] = valueArr[i];
            }

            Dictionary<string, string> applicationSettings = context.getApplicationSettings();
            
            try
            {
                DynamicExcelReportsContext excelReportContext = 
                    new DynamicExcelReportsContext(applicationSettings, (FileStore)null);
                // The validation exceptions above are thrown before this try, so only failures
                // from building or reading the workbook get the wrapping message; the workbook is
                // disposed once its bytes are read.
                using (ExcelWorkbook wb = new ExcelWorkbook(templateName, (string)null, (byte[])null, dynamicContents, excelReportContext, (string)null))
                {
                    return wb.getContentAsByteArray();
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Error occurred in function DynamicExcelReport", ex);
            }
        }

    }

}
