/*
 * Returns the first result's id when the attribute list is "id", otherwise the first result's
 * first attribute value. It returns "" when the query returns nothing or that value is null.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System.ServiceModel;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class queryobjectsfirstattribute : ExpressionFunctionBase
  {
    public queryobjectsfirstattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 4, 5)
    {

    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0);
      string path = getMandatoryParameter<string>(1, false, true);
      string className = getMandatoryParameter<string>(2, false, true);
      string attNames = getMandatoryParameter<string>(3);
      string options = getOptionalParameter<string>(4, "", false, true);
      ResultSet resultSet = context.getWebServicesClient().queryObjects(objectId, path, className, attNames, options);
      // The "id" check is case-insensitive. This branch returns the object id as is, even a null
      // one, and the fallback to "" below does not apply to it.
      if (resultSet != null && resultSet.ChildElements != null && resultSet.ChildElements.Length > 0 && attNames.ToLower() == "id")
      {
        return ((ResultObject)resultSet.ChildElements[0]).Id;
      }
      if (resultSet != null && resultSet.ChildElements != null && resultSet.ChildElements.Length > 0 && resultSet.ChildElements[0].ChildElements != null && resultSet.ChildElements[0].ChildElements.Length > 0 && ((ValueElement)resultSet.ChildElements[0].ChildElements[0]).Value != null)
      {
        return ((ValueElement)resultSet.ChildElements[0].ChildElements[0]).Value;
      }
      return "";
    }
  }
}
