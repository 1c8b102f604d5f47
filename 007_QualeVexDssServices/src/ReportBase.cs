/*
 * Base for report types that wrap an XML root element and read values from it by name.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace QualeVex.Dss.Services
{
	public abstract class ReportBase
	{
		protected ReportBase(XElement rootElement)
		{
			RootElement = rootElement ?? throw new ArgumentNullException(nameof(rootElement));
		}

		public XElement RootElement { get; }

		protected string GetElementValue(string localName)
		{
			// Matches on local name only, ignoring namespace, and returns the first direct child's
			// text or null.
			return RootElement.Elements()
				.Where(e => e.Name.LocalName == localName)
				.Select(e => e.Value)
				.FirstOrDefault();
		}

		protected string GetAttributeValue(string localName)
		{
			// Looks up an attribute with no namespace; null when it is absent.
			return RootElement.Attribute(localName)?.Value;
		}
	}
}
