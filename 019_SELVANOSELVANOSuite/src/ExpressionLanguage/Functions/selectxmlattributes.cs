/*
 * Collects a named attribute from every element that a namespaced XPath expression matches in an
 * XML document or element, and returns the values as a DataArray.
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
    public class selectxmlattributes:ExpressionFunctionBase
    {
        public selectxmlattributes(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 5, 5)
        {
        }

        public override object evaluate()
        {
            XElement xml = null;
            object tmp = getMandatoryParameter<object>(0, false, true);
            // A null first argument returns null; a document is reduced to its root, and any other
            // type throws.
            if (tmp == null) return null;
            if (tmp is XDocument) xml = ((XDocument)tmp).Root;
            else if (tmp is XElement) xml = (XElement)tmp;
            else throw new Exception("Type of first parameter is wrong in \"SelectXmlAttributes\" function");

            // Reached with null when the document has no root element.
            if (xml == null) throw new Exception("XML document or element was empty in \"SelectXmlAttributes\" function");

            string path = getMandatoryParameter<string>(1, false, false);
            string prefix = getMandatoryParameter<string>(2, false, false);
            string nsmgr = getMandatoryParameter<string>(3, false, false);
            string attributeName = getMandatoryParameter<string>(4, false, false);
            XmlNamespaceManager p = new XmlNamespaceManager(new NameTable());
            p.AddNamespace(prefix, nsmgr);
            // Matches keep the document order in which XPathSelectElements returns them.
            XElement[] elements = xml.XPathSelectElements(path, p).ToArray().ToArray();
            List<object> attributes = new List<object>();
            for(int i=0; i<elements.Length; i++) {
                XAttribute attribute = elements[i].Attribute(attributeName);
                // An element without the attribute adds an empty string, so the array has exactly
                // one entry per matched element and positions line up with the matches; no matches
                // give an empty DataArray.
                if (attribute == null) attributes.Add("");
                else attributes.Add(attribute.Value);
            }
            return new DataArray(attributes.ToArray());
        }
    }
}
