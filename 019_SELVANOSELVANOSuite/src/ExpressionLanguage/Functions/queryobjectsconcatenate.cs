/*
 * Queries objects and joins one value per object into a single string, placing the optional
 * delimiter between them; the delimiter defaults to "".
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class queryobjectsconcatenate : ExpressionFunctionBase
  {
    public queryobjectsconcatenate(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 4, 6)
    {
    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0);
      string path = getMandatoryParameter<string>(1, false, true);
      string className = getMandatoryParameter<string>(2, false, true);
      string attNames = getMandatoryParameter<string>(3);
      string options = getOptionalParameter<string>(4, "", false, true);
      string delimeter = getOptionalParameter<string>(5, "", false, true);
      ResultSet resultSet = context.getWebServicesClient().queryObjects(objectId, path, className, attNames, options);
      List<string> resultvalues = new List<string>();
      for (int i = 0; resultSet != null && resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++)
      {
        // An attribute list of exactly "id", in any case, joins object ids; otherwise it joins
        // each object's first child value and skips objects that have none.
        if (attNames.ToLower() == "id")
        {
          resultvalues.Add(((ResultObject)resultSet.ChildElements[i]).Id);
        }
        else if (resultSet.ChildElements[i].ChildElements != null && resultSet.ChildElements[i].ChildElements.Length > 0)
        {
          resultvalues.Add(((ValueElement)((ResultObject)resultSet.ChildElements[i]).ChildElements[0]).Value);
        }
      }
      // Example: the values ["a","b"] joined with ";" give "a;b". No results give "", and
      // String.Join writes a null value as an empty string.
      return String.Join(delimeter, resultvalues.ToArray());
    }
  }
}
