/*
 * Runs queryObjects and returns a DataArray with one value per result object.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class queryobjects : ExpressionFunctionBase
  {
    public queryobjects(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 4, 5)
    {
    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0);
      string path = getMandatoryParameter<string>(1, false, true);
      string className = getMandatoryParameter<string>(2, false, true);
      string attNames = getMandatoryParameter<string>(3, false, true);
      string options = getOptionalParameter<string>(4, "", false, true);
      ResultSet resultSet = context.getWebServicesClient().queryObjects(objectId, path, className, attNames, options);
      List<object> resultvalues = new List<object>();
      for (int i = 0; resultSet != null && resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++)
      {
        // When the attribute list is exactly "id", compared case-insensitively, the object id is
        // used. Otherwise the first child's value is used, which means only the first attribute is
        // read.
        if(attNames.ToLower() == "id")
        {
          resultvalues.Add(((ResultObject)resultSet.ChildElements[i]).Id);
        }
        else if (resultSet.ChildElements[i].ChildElements != null && resultSet.ChildElements[i].ChildElements.Length > 0)
        {
          resultvalues.Add(((ValueElement)((ResultObject)resultSet.ChildElements[i]).ChildElements[0]).Value);
        }
      }
      return new DataArray(resultvalues.ToArray());
    }
  }
}
