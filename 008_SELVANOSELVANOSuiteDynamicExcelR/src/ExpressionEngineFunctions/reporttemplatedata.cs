/*
 * Expression function that takes one template name, reads that file's bytes from the context's
 * file store and returns them wrapped in a DataFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicExcelReports.ExpressionEngineFunctions
{
    public class reporttemplatedata : ExpressionFunctionBase
    {
        public reporttemplatedata(IFunctionArguments args, IContextManager context,
            IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 1)
        {
        }

        public override object evaluate()
        {
            // A null parameter becomes an empty string and whitespace is trimmed, so a blank name
            // returns an empty DataFile without touching the file store.
            var reportTemplateName = (getMandatoryParameter<string>(0, true) ?? "").Trim();
            if (reportTemplateName == null || reportTemplateName == "")
            {
                return new DataFile(new Byte[0]);
            }
            Byte[] fileData = context.getFileStore().getFileAsByteArray(reportTemplateName);
            // MemoryStream.ToArray returns a new array, so the DataFile gets a copy of the store's
            // bytes.
            MemoryStream ms = new MemoryStream();
            ms.Write(fileData, 0, fileData.Length);

            return new DataFile(ms.ToArray());
        }
    }
}
