/*
 * Sums a numeric attribute across the objects a query returns. Objects with no value add nothing,
 * and no results give 0.0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class queryobjectssum : ExpressionFunctionBase
  {
    public queryobjectssum(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 3, 4)
    {
    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0);
      string path = getMandatoryParameter<string>(1, false, true);
      string attNames = getMandatoryParameter<string>(2);
      string className = getOptionalParameter<string>(3, "", false, true);
      ResultSet resultSet = context.getWebServicesClient().queryObjects(objectId, path, "", attNames, className);
      double sum = 0.0;
      for (int i = 0; resultSet != null && resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++)
      {
        if (resultSet.ChildElements[i].ChildElements != null && resultSet.ChildElements[i].ChildElements.Length > 0)
        {
          string valueStr = ((ValueElement)((ResultObject)resultSet.ChildElements[i]).ChildElements[0]).Value;
          double value;
          // Values are parsed with NumberStyles.Any and the invariant culture. One value that
          // cannot be parsed aborts the whole sum; otherwise, for example, "1.5" and "2" give 3.5.
          if (!double.TryParse(valueStr, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
          {
            throw new Exception("Value \"" + valueStr + "\" cannot be converted to numeric in QueryObjectsSum function");
          }
          sum += value;
        }
      }
      return sum;
    }
  }
}
