/*
 * An expression function that takes no parameters and always yields null.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class nullvalue : ExpressionFunctionBase
  {
    public nullvalue(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 0, 0)
    {
    }
    public override object evaluate()
    {
      return null;
    }
  }
}
