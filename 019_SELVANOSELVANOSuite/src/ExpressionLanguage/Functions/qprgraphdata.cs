/*
 * Fetches a rendered graph for an object id and wraps its bytes in a DataFile, with PNG as the
 * default output type.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class qprgraphdata : ExpressionFunctionBase
  {
    public qprgraphdata(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 1, 2)
    {
    }
    public override object evaluate()
    {
      string id = getMandatoryParameter<string>(0, false, true);
      string outputOptions = getOptionalParameter<string>(1, "", false, true);
      // The check is case-insensitive. For example, "width=200" becomes "width=200,type=png", and
      // an empty string becomes "type=png".
      if (!outputOptions.ToLower().Contains("type="))
      {
        outputOptions = outputOptions + (outputOptions != "" ? "," : "") + "type=png";
      }
      if (id.Contains(","))
      {
        // Only the part before the first comma is used as the id, so "a,b" becomes "a".
        id = id.Substring(0, id.IndexOf(","));
      }
      BinaryData bd = context.getWebServicesClient().getGraph(id, outputOptions);
      if (bd == null)
      {
        // A null response gives a DataFile holding null, and a response with null Content passes
        // that null through the same way.
        return new DataFile(null);
      }
      else
      {
        return new DataFile(bd.Content); ;
      }

    }
  }
}
