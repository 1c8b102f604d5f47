/*
 * Turns any value into text through QPRWSECommonFunctions.presentObjectAsString, which receives a
 * format whose default is the pattern "yyyy-MM-ddTHH:mm:ss.fffzzz". A fallback string can be
 * returned when that fails.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class presentobjectasstring : ExpressionFunctionBase
  {
    public presentobjectasstring(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 1, 3)
    {
    }
    public override object evaluate()
    {
      object originalValue = getMandatoryParameter(0, true);
      string format = getOptionalParameter<string>(1, "yyyy-MM-ddTHH:mm:ss.fffzzz", false, false);
      string outValueWhenConversionFails = getOptionalParameter<string>(2, "", true, true);
      try
      {
        return QPRWSECommonFunctions.presentObjectAsString(originalValue, format);
      }
      catch (Exception)
      {
        // The fallback is chosen by argument count, not by its value, so an explicit empty third
        // argument still returns "" instead of throwing.
        if (getParametersCount() > 2)
        {
          return outValueWhenConversionFails;
        }
        else
        {
          throw new Exception("Error in presenting object as string");
        }
      }
    }
  }
}
