/*
 * Fetches a stored file's bytes for an object, file name and optional version date, and wraps them
 * in a DataFile. A missing response or missing content gives an empty zero-byte file instead of
 * null.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class qprembeddedfiledata : ExpressionFunctionBase
  {
    public qprembeddedfiledata(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 2, 3)
    {
    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0, false, true);
      string fileName = getMandatoryParameter<string>(1, false, true);
      string versionDate = getOptionalParameter<string>(2, "", false, true);
      BinaryData bd = null;
      bd = context.getWebServicesClient().getBinaryData(objectId, fileName, versionDate);
      if (bd == null || bd.Content == null)
      {
        return new DataFile(new byte[0]);
      }
      return new DataFile(bd.Content);
    }
  }
}
