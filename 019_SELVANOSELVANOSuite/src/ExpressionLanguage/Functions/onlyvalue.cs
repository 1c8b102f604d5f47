/*
 * Takes a single value out of an array. It returns null for a null or empty array, returns the
 * only item when there is exactly one, and throws when there are more.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class onlyvalue : ExpressionFunctionBase
  {
    public onlyvalue(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 1, 1)
    {

    }
    public override object evaluate()
    {
      DataArray arr = getMandatoryArrayParameter(0, true);
      if (arr == null || arr.count() == 0)
      {
        return null;
      }
      if (arr.count() > 1)
      {
        throw new Exception("Array contains more than one value in OnlyValue function. This is usually because of to erroneous data in dataset grouping.");
      }
      return arr.getItem(0);
    }
  }
}
