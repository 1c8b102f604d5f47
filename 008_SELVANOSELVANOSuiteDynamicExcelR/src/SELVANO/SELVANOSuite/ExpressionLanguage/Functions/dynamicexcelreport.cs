/*
 * Expression function that returns a dynamic Excel report as bytes. It reads a template path and
 * parallel arrays of parameter names and values, and pairs them into a dictionary. It then builds
 * a new report context from the current application settings and returns the processed workbook's
 * content.
 */
using System;
using System.Collections.Generic;

using SELVANO.SELVANOSuite.ExpressionLanguage.Functions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.DynamicExcelReports;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class dynamicexcelreport : ExpressionFunctionBase
    {
        public dynamicexcelreport(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments) : base(args, context, contextArguments, 3, 3)
        {
        }

        public override Object evaluate()
        {
            String reportPath = getMandatoryParameter<String>(0);
            String[] paramKeys = getMandatoryArrayParameter<String>(1);
            Object[] paramValues = getMandatoryArrayParameter<Object>(2, false, true);

            // Missing arrays count as empty, so a report can run with no parameters; otherwise the
            // two arrays must match in length.
            if (paramKeys == null) paramKeys = new String[0];
            if (paramValues == null) paramValues = new Object[0];
            if (paramKeys.Length != paramValues.Length) throw new Exception("Keys count doesn't match values count in function DynamicExcelReport");

            Dictionary<String, Object> reportParameters = new Dictionary<String, Object>();
            for (int i = 0; i < paramKeys.Length; i++)
            {
                // Index i pairs a key with its value; a repeated key keeps its last value because
                // the indexer overwrites.
                reportParameters[paramKeys[i]] = paramValues[i];
            }

            // A new context per call starts with an empty template cache, so the template is read
            // from the file store on every evaluation.
            DynamicExcelReportsContext excelReportsContext = new DynamicExcelReportsContext(context.getApplicationSettings());
            // Null template data makes the workbook load by path; disposal runs after the bytes
            // are copied out.
            using (ExcelWorkbook excel = new ExcelWorkbook(reportPath, null, reportParameters, excelReportsContext))
            {
                return excel.getContentAsByteArray();
            }
        }
   }
}
