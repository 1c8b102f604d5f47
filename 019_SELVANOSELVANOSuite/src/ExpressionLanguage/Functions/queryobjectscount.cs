/*
 * Counts the objects a query returns by asking only for "id" and reading TotalResultsReturned; a
 * null result set counts as 0.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class queryobjectscount : ExpressionFunctionBase
  {
    public queryobjectscount(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 1, 3)
    {
    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0);
      string path = getOptionalParameter<string>(1, "", false, true);
      string className = getOptionalParameter<string>(2, "", false, true);
      ResultSet resultSet = context.getWebServicesClient().queryObjects(objectId, path, "", "id", className);
      if (resultSet == null)
      {
        return 0;
      }
      return resultSet.TotalResultsReturned;
    }
  }
}
