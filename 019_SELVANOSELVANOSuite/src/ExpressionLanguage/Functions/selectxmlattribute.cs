/*
 * Evaluates an XPath expression, with one namespace prefix registered, against an XML document or
 * element, and returns the string value of a named attribute on the first matching element.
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
    public class selectxmlattribute:ExpressionFunctionBase
    {
        public selectxmlattribute(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 5, 5)
        {
        }

        public override object evaluate()
        {
            XElement xml = null;
            object tmp = getMandatoryParameter<object>(0, true, true);
            // A null first argument yields null, a document is reduced to its root, and any other
            // type throws.
            if (tmp == null) return null;
            if (tmp is XDocument) xml = ((XDocument)tmp).Root;
            else if (tmp is XElement) xml = (XElement)tmp;
            else throw new Exception("Type of first parameter is wrong in \"SelectXmlAttribute\" function");

            // An XDocument with no root element reaches this check with xml still null.
            if (xml == null) throw new Exception("XML document or element was empty in \"SelectXmlAttribute\" function");

            string path = getMandatoryParameter<string>(1, false, false);
            string prefix = getMandatoryParameter<string>(2, false, false);
            string nsmgr = getMandatoryParameter<string>(3, false, false);
            string attributeName = getMandatoryParameter<string>(4, false, false);
            // A fresh namespace manager maps only the given prefix to the given URI, so the path
            // can use just that one prefix.
            XmlNamespaceManager p = new XmlNamespaceManager(new NameTable());
            p.AddNamespace(prefix, nsmgr);
            // The path is evaluated relative to xml. A missing element and a missing attribute
            // both return the empty string rather than null.
            XElement tmpele = xml.XPathSelectElement(path, p);
            if (tmpele == null) return "";
            // The name string converts implicitly to an XName with no namespace, unless it is
            // written in the {uri}local form.
            XAttribute attribute = tmpele.Attribute(attributeName);
            if (attribute == null) return "";
            return attribute.Value;
        }
    }
}
