/*
 * Asks for a rendered graph, with the same PNG default and first-comma id trimming as the graph
 * data function, and returns only its MIME type, or "" when no response comes back.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class qprgraphmediatype : ExpressionFunctionBase
  {
    public qprgraphmediatype(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) :
      base(args, context, contextArguments, 2, 2)
    {
    }
    public override object evaluate()
    {
      string id = getMandatoryParameter<string>(0);
      string outputOptions = getMandatoryParameter<string>(1, false, true);
      if (!outputOptions.ToLower().Contains("type="))
      {
        outputOptions = outputOptions + (outputOptions != "" ? "," : "") + "type=png";
      }
      if (id.Contains(","))
      {
        id = id.Substring(0, id.IndexOf(","));
      }
      BinaryData bd = context.getWebServicesClient().getGraph(id, outputOptions);
      if (bd == null)
      {
        return "";
      }
      else
      {
        return bd.MimeType; ;
      }

    }
  }
}
