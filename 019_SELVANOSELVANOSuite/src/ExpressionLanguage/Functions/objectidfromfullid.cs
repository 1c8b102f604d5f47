/*
 * Returns the third dot-separated segment of a full id, or an empty string when the input is null,
 * empty or has fewer than three segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using System.ServiceModel;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class objectidfromfullid : ExpressionFunctionBase
  {
    public objectidfromfullid(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 1, 1)
    {
    }
    public override object evaluate()
    {
      string fullId = getMandatoryParameter<string>(0, true, true);
      if (String.IsNullOrEmpty(fullId))
      {
        return "";
      }
      // Example: "a.b.c" gives "c", while "a.b" has only two segments and gives "".
      string[] pathAndIds = fullId.Split('.');
      if (pathAndIds != null && pathAndIds.Count() > 2)
      {
        return pathAndIds[2];
      }
      return "";
    }
  }
}
