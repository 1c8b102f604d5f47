/*
 * Expression function that turns one or more menu configuration XML documents into a rendered
 * menu. Each menuitem's child elements are read, some evaluated as expressions against the page
 * storage dictionary. Hidden items, items whose accessrights is false and items not offered for
 * the current tab are dropped. Every other item gets a report URL with the requested page values
 * appended and becomes one row of a DataSet. That DataSet is passed as "reportitems" to the named
 * template, whose processed text is returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Xml.XPath;

using SELVANO.SELVANOSuite.ExpressionLanguage.Core;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.ExpressionLanguage.Functions;

using SELVANO.SELVANOSuite.WebServicesExtensions.ExpressionEngineFunctions;
using SELVANO.SELVANOSuite.DynamicWebViews;

using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Creates a reports menu from the given reports menu configurations by using the given template.
    /// </summary>
    public class reportsmenu : ExpressionFunctionBase
    {
		/// <summary>
		/// Menu elements must be in this XML namespace; the constructor binds it to the "menu"
		/// prefix that every XPath query uses.
		/// </summary>
		public const string REPORTS_MENU_CONFIGURATION_NAMESPACE = "http://www.selvano.com/SELVANOSuite/ReportsMenu";

		public static readonly string[] MENU_ITEM_PROPERTIES = new string[] { "visiblemessage", "disabledmessage", "target", "width", "height", "scroll", "preventcaching", "x", "y" };

		/// <summary>
		/// Only these names may appear in passparameters; each is looked up in the page storage and
		/// appended to the URL.
		/// </summary>
		public static readonly string[] AVAILABLE_PASSED_PARAMETERS = new string[] { "modelid", "diagramid", "objectid", "tab", "zoom", "viewid", "xsession", 
			"portalsessionid", "currentuserid", "scorecardid", "seriesid", "periodid" };

		/// <summary>
		/// Built once per instance and shared by every XPath lookup in evaluate and the read
		/// helpers.
		/// </summary>
		private XmlNamespaceManager namespaceManager;

        public reportsmenu(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 3, 3)
        {
			namespaceManager = new XmlNamespaceManager(new NameTable());
			namespaceManager.AddNamespace("menu", REPORTS_MENU_CONFIGURATION_NAMESPACE);
        }

		/// <summary>
		/// Returns html coding for reports dynamic menu
		/// </summary>
		public override object evaluate()
        {
			object xmlObject = getMandatoryParameter(0, false);
			XDocument[] reportsConfigurations = null;
			// A single document is wrapped in an array so one loop handles both accepted shapes.
			if (xmlObject is XDocument)
			{
				reportsConfigurations = new XDocument[] { (XDocument)xmlObject };
			}
			else if (xmlObject is XDocument[])
			{
				reportsConfigurations = (XDocument[])xmlObject;
			}
			else
			{
				throw new Exception("Reports configuration must be either string or array of strings in ReportsMenu function");
			}
			string templateName = getMandatoryParameter<string>(1, false, false);
			// This dictionary is both the expression scope for menu items and the source of passed
			// URL values, and it is modified in place.
			Dictionary<string, object> pagePreprocessingStorage = getMandatoryParameter<Dictionary<string, object>>(2, false, true);
			// The session id is stored before any item is read, so expressions and passparameters
			// can use "xsession".
			pagePreprocessingStorage["xsession"] = context.getWebServicesClient().getSessionId();


			// Column names are in the order each row below adds its values, so the two lists must
			// stay aligned.
			DataSet reportItems = new DataSet(new string[] { "reportname", "reporturl", "passparameters", "availabletabs", "visibility", 
				"waitanimation", "visiblemessage", "disabledmessage", "order", "target", "width", "height", "scroll", "preventcaching", "x", "y"});
			
			foreach (XDocument reportsConfiguration in reportsConfigurations)
			{
				XElement[] menuItems = reportsConfiguration.XPathSelectElements("/menu:reportsmenu/menu:menuitem", namespaceManager).ToArray();
				foreach (XElement menuItem in menuItems)
				{
					string itemVisibility = readMenuItemTagAsString(menuItem, "visibility", "visible", pagePreprocessingStorage);
					// Lowercasing and removing spaces lets "Visible" or " hidden " match; the
					// normalised value is what goes into the row.
					itemVisibility = itemVisibility.ToLower().Replace(" ", "");
					if (itemVisibility != "visible" && itemVisibility != "disabled" && itemVisibility != "hidden")
					{
						throw new Exception("Visibility must be \"visible, \"disabled\" or \"hidden\" in report menu configuration.");
					}
					// Hidden items are skipped before accessrights is evaluated; disabled items
					// stay in the menu.
					if (itemVisibility != "hidden")
					{
						// accessrights defaults to true, so an item without that element is shown.
						if (readMenuItemTagAsBoolean(menuItem, "accessrights", true, pagePreprocessingStorage))
						{
							string itemAvailableTabs = readMenuItemTagAsString(menuItem, "availabletabs", "", pagePreprocessingStorage);
							itemAvailableTabs = itemAvailableTabs.ToLower().Replace(" ", "");
							string[] availableTabs = itemAvailableTabs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
							// Filtering applies only when storage has a "tab" value, which must be
							// a string; an item with no availabletabs is then always skipped.
							// Example: tab "Diagram" with availabletabs "diagram, model" becomes
							// "diagram,model", splits to two entries and keeps the item.
							if (pagePreprocessingStorage.ContainsKey("tab") && !availableTabs.Contains(((string)pagePreprocessingStorage["tab"]).ToLower()))
							{
								continue;
							}

							string itemPassParameters = readMenuItemTagAsString(menuItem, "passparameters", "", pagePreprocessingStorage);
							itemPassParameters = itemPassParameters.ToLower().Replace(" ", "");
							string[] passParameters = itemPassParameters.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

							string reportname = readMenuItemTagAsString(menuItem, "reportname", "", pagePreprocessingStorage);
							reportname = reportname.Trim();
							if (string.IsNullOrEmpty(reportname))
							{
								throw new Exception("Report name must not be empty");
							}
							string reporturl = readMenuItemTagAsString(menuItem, "reporturl", "", pagePreprocessingStorage);

							List<object> row = new List<object>();
							row.Add(reportname);
							List<string> reporturlParams = new List<string>();
							foreach (string param in passParameters)
							{
								if (!AVAILABLE_PASSED_PARAMETERS.Contains(param))
								{
									throw new Exception("Passed parameter \"" + param + "\" is unknown");
								}
								object paramValue;
								// A missing key leaves paramValue null, which Convert.ToString
								// turns into an empty string, so the parameter is still appended
								// with an empty value.
								pagePreprocessingStorage.TryGetValue(param, out paramValue);
								reporturlParams.Add(param + "=" + WebUtility.UrlEncode(Convert.ToString(paramValue)));
							}
							if (reporturlParams.Count > 0)
							{
								// Example: "report.html" with modelid 5 gets "?" and becomes
								// "report.html?modelid=5"; "a.html?x=1" gets "&"; a URL with "?"
								// but no "=" gets no separator added.
								if (reporturl.Contains("?") && reporturl.Contains("=") && !reporturl.EndsWith("&")) reporturl = reporturl + "&";
								else if (!reporturl.Contains("?") && !reporturl.Contains("=") && !reporturl.EndsWith("?")) reporturl = reporturl + "?";
							}
							// With no passed parameters the join is empty and the URL stays as
							// configured.
							row.Add(reporturl + string.Join("&", reporturlParams));
							// The normalised lists, not the raw element text, are stored for the
							// template.
							row.Add(itemPassParameters);
							row.Add(itemAvailableTabs);
							row.Add(itemVisibility);
							row.Add(readMenuItemTagAsBoolean(menuItem, "waitanimation", false, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsString(menuItem, "visiblemessage", "", pagePreprocessingStorage));
							row.Add(readMenuItemTagAsString(menuItem, "disabledmessage", "", pagePreprocessingStorage));
							// Order defaults to -1 and is only stored; rows keep document order
							// here.
							row.Add(readMenuItemTagAsInteger(menuItem, "order", -1, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsString(menuItem, "target", "", pagePreprocessingStorage));
							
							// Width, height, x and y default to 800, 600, 100 and 100 when their
							// elements are missing.
							row.Add(readMenuItemTagAsInteger(menuItem, "width", 800, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsInteger(menuItem, "height", 600, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsBoolean(menuItem, "scroll", true, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsBoolean(menuItem, "preventcaching", true, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsInteger(menuItem, "x", 100, pagePreprocessingStorage));
							row.Add(readMenuItemTagAsInteger(menuItem, "y", 100, pagePreprocessingStorage));

							reportItems.addRow(row.ToArray());
						}
					}
				}
			}

			Dictionary<string, object> templateParameters = new Dictionary<string, object>();
			templateParameters.Add("reportitems", reportItems);

			context.getApplicationSettings();
			// The cast requires the caller's context to be a DynamicWebViewsContext, and the menu
			// template becomes its currentTemplate while it is processed.
			using (TemplateFile tpl = new TemplateFile(templateName, null, templateParameters, (DynamicWebViewsContext)context))
			{
				return tpl.getContents();
			}
        }

		/// <summary>
		/// Reads one child element as text. A missing element gives defaultValue; the text is
		/// evaluated as an expression only when the element has expression="true", and is otherwise
		/// returned untrimmed.
		/// </summary>
		private string readMenuItemTagAsString(XElement menuItem, string property, string defaultValue, Dictionary<string, object> expressionArguments)
		{
			XElement element = menuItem.XPathSelectElement("menu:" + property, namespaceManager);
			if (element == null) return defaultValue;

			XAttribute expressionType = element.Attribute("expression");
			bool isExpression = false;
			if (expressionType != null)
			{
				// The comparison is exact, so "True" leaves the text literal.
				isExpression = expressionType.Value == "true";
			}

			string itemStr = element.Value;
			if (itemStr == null) itemStr = "";
			if (!isExpression) return itemStr;
			return context.getExpressionEngine().evaluateExpression<string>(itemStr, expressionArguments);
		}

		/// <summary>
		/// Unlike the string reader, this always evaluates the element text as an expression
		/// whatever its attributes say, and rethrows a failure naming the element.
		/// </summary>
		private bool readMenuItemTagAsBoolean(XElement menuItem, string property, bool defaultValue, Dictionary<string, object> expressionArguments)
		{
			XElement element = menuItem.XPathSelectElement("menu:" + property, namespaceManager);
			if (element == null) return defaultValue;

			string itemStr = element.Value;
			try
			{
				return context.getExpressionEngine().evaluateExpression<bool>(itemStr, expressionArguments);
			}
			catch (Exception e)
			{
				throw new Exception("Tag \"" + property + "\" value was not evaluated as boolean", e);
			}
		}

		/// <summary>
		/// The text is always evaluated as an int expression and widened to long; failures name the
		/// element.
		/// </summary>
		private long readMenuItemTagAsInteger(XElement menuItem, string property, long defaultValue, Dictionary<string, object> expressionArguments)
		{
			XElement element = menuItem.XPathSelectElement("menu:" + property, namespaceManager);
			if (element == null) return defaultValue;

			string itemStr = element.Value;
			try
			{
				return context.getExpressionEngine().evaluateExpression<int>(itemStr, expressionArguments);
			}
			catch (Exception e)
			{
				throw new Exception("Tag \"" + property + "\" value was not evaluated as integer", e);
			}
		}

    }
}
