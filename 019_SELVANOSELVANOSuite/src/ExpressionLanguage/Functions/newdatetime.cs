/*
 * Builds a DateTime from year and month plus optional day, hour, minute, second and millisecond,
 * which default to 1, 0, 0, 0 and 0, and always returns it as UTC.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class newdatetime : ExpressionFunctionBase
  {
    public newdatetime(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 2, 8)
    {
    }
    public override object evaluate()
    {
      int year = getMandatoryParameter<int>(0, false, true);
      int month = getMandatoryParameter<int>(1, false, true);
      int day = getOptionalParameter<int>(2, 1, false, true);
      int hour = getOptionalParameter<int>(3, 0, false, true);
      int minute = getOptionalParameter<int>(4, 0, false, true);
      int second = getOptionalParameter<int>(5, 0, false, true);
      int millisecond = getOptionalParameter<int>(6, 0, false, true);
      bool isLocal = getOptionalParameter<bool>(7, false, false, true);
      // When the last flag is true, the parts are read as local time and ToUniversalTime shifts
      // them to UTC; otherwise they are already UTC and the value is unchanged.
      DateTime dt = new DateTime(year, month, day, hour, minute, second, millisecond, isLocal ? DateTimeKind.Local : DateTimeKind.Utc).ToUniversalTime();
      return dt;
    }
  }
}
