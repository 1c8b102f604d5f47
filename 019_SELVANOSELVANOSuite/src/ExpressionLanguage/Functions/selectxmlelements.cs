/*
 * Resolves an XPath expression, with one registered namespace prefix, against an XML document or
 * element, and returns all matching elements as an XElement array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class selectxmlelements:ExpressionFunctionBase
    {
        public selectxmlelements(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, 4)
        {
        }

        public override object evaluate()
        {
            XElement xml = null;
            object tmp = getMandatoryParameter<object>(0, true, true);
            // Null input returns null, a document is narrowed to its root, and any other type
            // throws.
            if (tmp == null) return null;
            if (tmp is XDocument) xml = ((XDocument)tmp).Root;
            else if (tmp is XElement) xml = (XElement)tmp;
            else throw new Exception("Type of first parameter is wrong in \"XPathSelectElements\" function");

            // A document with no root ends up here with xml null.
            if (xml == null) throw new Exception("XML document or element was empty in \"XPathSelectElements\" function");

            string path = getMandatoryParameter<string>(1, false, false);
            string prefix = getMandatoryParameter<string>(2, false, false);
            string nsmgr = getMandatoryParameter<string>(3, false, false);
            XmlNamespaceManager p = new XmlNamespaceManager(new NameTable());
            p.AddNamespace(prefix, nsmgr);
            // ToArray materializes the lazy query into a plain array in document order; no matches
            // give an empty array, never null.
            return xml.XPathSelectElements(path, p).ToArray();
        }
    }
}
