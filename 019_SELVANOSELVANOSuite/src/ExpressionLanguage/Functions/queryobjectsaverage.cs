/*
 * Averages a numeric attribute across queried objects, using two queries: one for the object count
 * and one for the attribute values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class queryobjectsaverage : ExpressionFunctionBase
  {
    public queryobjectsaverage(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 3, 5)
    {
    }
    public override object evaluate()
    {
      string objectId = getMandatoryParameter<string>(0);
      string path = getMandatoryParameter<string>(1, false, true);
      string attNames = getMandatoryParameter<string>(2, false, true);
      string className = getOptionalParameter<string>(3, "", false, true);
      string options = getOptionalParameter<string>(4, "", false, true);
      ResultSet resultSet = context.getWebServicesClient().queryObjects(objectId, path, "", "id", className);
      if(resultSet == null)
      {
        return null;
      }
      // The denominator comes from the first query's TotalResultsReturned, so objects with no
      // value still count. If that count is 0, the double division gives NaN, or Infinity when the
      // sum is nonzero.
      int count = resultSet.TotalResultsReturned;
      resultSet = context.getWebServicesClient().queryObjects(objectId, path, "", attNames, className);
      double sum = 0.0;
      for (int i = 0; resultSet != null && resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++)
      {
        if (resultSet.ChildElements[i].ChildElements != null && resultSet.ChildElements[i].ChildElements.Length > 0)
        {
          string valueStr = ((ValueElement)((ResultObject)resultSet.ChildElements[i]).ChildElements[0]).Value;
          double value;
          // NumberStyles.Any with the invariant culture accepts thousands separators and signs, so
          // "1,000.5" parses as 1000.5; any text that cannot be parsed aborts the whole function.
          if (!Double.TryParse(valueStr, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
          {
            throw new Exception("Value \"" + valueStr + "\" cannot be converted to numeric in QueryObjectsAverage function");
          }
          sum += value;
        }
      }
      // Example: values "2", "4" and "9" with a count of 3 give 15 / 3 = 5.
      return sum / count;
    }
  }
}
