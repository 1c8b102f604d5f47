using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  /// <summary>
  /// Returns the smallest numeric item in an array and skips nulls. An empty or missing array
  /// returns null.
  /// </summary>
  public class minimum : ExpressionFunctionBase
  {
    public minimum(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 1, 1)
    {

    }
    public override object evaluate()
    {
      DataArray arr = getMandatoryArrayParameter(0);
      if (arr == null || arr.count() == 0)
      {
        return null;
      }
      double min = Double.MaxValue; 
      for (int i = 0; i < arr.count(); i++) 
      { 
        if (arr.getItem(i) != null)
        {
          double val;
          try
          {
            val = Convert.ToDouble(arr.getItem(i), System.Globalization.CultureInfo.InvariantCulture);
          } 
          catch(Exception)
          {
            throw new Exception("Value \"" + arr.getItem(i) + "\" cannot be converted to numeric");
          }
          // Double.MaxValue serves as the "nothing seen yet" marker, so the first non-null value
          // is always taken.
          if (min == Double.MaxValue || val < min)
          {
            min = val;
          }
        }
      } 
      // Every item was null
      if (min == Double.MaxValue)
      {
        return null;
      }
      // Whole numbers come back as Int64, so a minimum of 3.0 returns 3.
      if (Math.Round(min) == min && min >= long.MinValue && min < long.MaxValue)
      {
        return Convert.ToInt64(min);
      }
      return min;
    }
  }
}
