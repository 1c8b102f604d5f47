/*
 * Resolves an XPath expression, with one registered namespace prefix, against an XML document or
 * element, and returns the first matching XElement.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SELVANO.SELVANOSuite.ScriptLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class selectxmlelement:ExpressionFunctionBase
    {
        public selectxmlelement(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 4, 4)
        {
        }

        public override object evaluate()
        {
            XElement xml = null;
            object tmp = getMandatoryParameter<object>(0, true, true);
            // A null input returns null; an XDocument is replaced by its root, and any other type
            // throws.
            if (tmp == null) return null;
            if (tmp is XDocument) xml = ((XDocument)tmp).Root;
            else if (tmp is XElement) xml = (XElement)tmp;
            else throw new Exception("Type of first parameter is wrong in \"SelectXmlElement\" function");

            // Throws for a document that has no root element.
            if (xml == null) throw new Exception("XML document or element was empty in \"SelectXmlElement\" function");

            string path = getMandatoryParameter<string>(1, false, false);
            string prefix = getMandatoryParameter<string>(2, false, false);
            string nsmgr = getMandatoryParameter<string>(3, false, false);
            XmlNamespaceManager p = new XmlNamespaceManager(new NameTable());
            p.AddNamespace(prefix, nsmgr);
            // XPathSelectElement returns null when nothing matches, so callers get null here,
            // unlike the attribute lookups, which return an empty string.
            return xml.XPathSelectElement(path, p);
        }
    }
}
