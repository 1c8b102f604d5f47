/*
 * Formats a numeric value with a .NET format string and can fall back to a fixed string when
 * formatting fails.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class numbertostring : ExpressionFunctionBase
  {
    public numbertostring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 2, 3)
    {
    }
    public override object evaluate()
    {
      // A null value returns null before the format parameter is ever read.
      object originalValue = getMandatoryParameter(0, true);
      if (originalValue == null)
      {
        return null;
      }
      string formatString = getMandatoryParameter<string>(1);
      string outValueWhenConversionFails = getOptionalParameter<string>(2, "", false, true);
      try
      {
        // A string is passed back as is, with no formatting. Only Double, Single, Decimal, Int16,
        // Int32 and Int64 are formatted, using the current culture, so 3.14159 with "0.00" gives
        // "3.14" with that culture's decimal separator.
        if (originalValue is string)
        {
          return (string)originalValue;
        }
        else if (originalValue is Double)
        {
          return ((Double)originalValue).ToString(formatString);
        }
        else if (originalValue is Single)
        {
          return ((Single)originalValue).ToString(formatString);
        }
        else if (originalValue is Decimal)
        {
          return ((Decimal)originalValue).ToString(formatString);
        }
        else if (originalValue is Int16)
        {
          return ((Int16)originalValue).ToString(formatString);
        }
        else if (originalValue is Int32)
        {
          return ((Int32)originalValue).ToString(formatString);
        }
        else if (originalValue is Int64)
        {
          return ((Int64)originalValue).ToString(formatString);
        }
        else
        {
          throw new Exception("Parameter type is \"" + originalValue.GetType().Name + "\" which is not numerical type");
        }
      }
      catch (Exception)
      {
        // Any failure, including the non-numeric type error thrown above, returns the fallback
        // when a third argument was supplied, even an empty one. Otherwise it throws a generic
        // error that drops the original exception.
        if (getParametersCount() > 2)
        {
          return outValueWhenConversionFails;
        }
        else
        {
          throw new Exception("Error in formatting number to string");
        }
      }
    }
  }
}
