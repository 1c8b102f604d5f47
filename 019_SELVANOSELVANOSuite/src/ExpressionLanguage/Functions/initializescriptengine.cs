/*
 * Builds a script engine from script source text handed in by an expression, bound to the current
 * context manager. A single string becomes a one-element source array, while an array of XML
 * documents is turned into their serialized text, one entry per document, before either reaches
 * the ScriptEngine constructor.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ScriptLanguage;
using System.ServiceModel;
using SELVANO.WebPortal.Core.src.WebPortalExpressionFunctions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions{
    // InitializeScriptEngine
    public class initializescriptengine : ExpressionFunctionBase {

        public initializescriptengine(IFunctionArguments args, 
            SELVANO.SELVANOSuite.WebServicesExtensions.IContextManager context, 
            IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, 1){}

        public override object evaluate() {
            object sources = getMandatoryParameter<object>(0, true, true);
            // Null is rejected with an exception rather than returned, so a caller gets either an
            // engine or an error.
            if (sources == null) {
                throw new Exception("Script engine sources must not be null");
            } else if (sources is string) {
                return new ScriptEngine(new string[] { (string)sources }, context);
            } else if (sources is System.Xml.Linq.XDocument[]) {
                return new ScriptEngine(Array.ConvertAll((System.Xml.Linq.XDocument[])sources, source => source.ToString()), context);
            } else {
                throw new Exception("Script engine sources type was not XML document or array of XML documents");
            }
        }
    }
}
