/*
 * Fetches a rendered graph and returns its pixel size as the string "width,height", for example
 * "640,480". It returns "0,0" when no graph content comes back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class qprgraphdimensions : ExpressionFunctionBase
  {
    public qprgraphdimensions(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 2, 2)
    {
    }
    public override object evaluate()
    {
      string id = getMandatoryParameter<string>(0, false, true);
      // Options may be passed as null, which is treated as an empty string before PNG is added as
      // the default type.
      string outputOptions = getMandatoryParameter<string>(1, true, true);
      if (outputOptions == null)
      {
        outputOptions = "";
      }
      if (!outputOptions.ToLower().Contains("type="))
      {
        outputOptions = outputOptions + (outputOptions != "" ? "," : "") + "type=png";
      }
      if (id.Contains(","))
      {
        id = id.Substring(0, id.IndexOf(","));
      }
      BinaryData bd = context.getWebServicesClient().getGraph(id, outputOptions);
      if (bd == null || bd.Content == null)
      {
        return "0,0";
      }
      else
      {
        // The bytes are decoded with System.Drawing, so content that is not a readable image makes
        // Image.FromStream throw.
        Image img = Image.FromStream(new MemoryStream(bd.Content));
        return img.Width + "," + img.Height;
      }

    }
  }
}
