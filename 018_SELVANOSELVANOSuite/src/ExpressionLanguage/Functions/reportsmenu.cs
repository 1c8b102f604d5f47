/*
 * Builds a reports menu from one or more XML configurations and renders it through a web view
 * template, returning the resulting view text. evaluate takes a configuration (an XDocument or an
 * array of them), a view template URL and a variables dictionary, and adds the web service session
 * id to the variables. It then walks every menuitem under the reportsmenu root in the ReportsMenu
 * namespace, filtering by visibility, access rights and the current tab. Each remaining item
 * becomes one row of a sixteen-column DataSet. Tag values are read through three helpers that
 * share one namespace manager and can evaluate tag text with the expression engine using the same
 * variables. The DataSet reaches the template under the name "reportitems".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.DynamicWebViews;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Expression function ReportsMenu(configuration, viewTemplateUrl, variables), which returns
    /// the rendered menu view as a string.
    /// </summary>
    public class reportsmenu : ExpressionFunctionBase
    {

        /** <summary>Namespace for report menu configuration XML</summary> */
        public const string REPORTS_MENU_CONFIGURATION_NAMESPACE = "http://www.selvano.com/SELVANOSuite/ReportsMenu";

        /** <summary>Menu item properties which are copied directly to the report menu item.</summary> */
        public static readonly String[] MENU_ITEM_PROPERTIES = new String[]{
            "visiblemessage",
            "disabledmessage",
            "target",
            "width",
            "height",
            "scroll",
            "preventcaching",
            "x",
            "y"};

        /** <summary>URL parameters which can be given in passedparams -tag</summary> */
        public static readonly String[] AVAILABLE_PASSED_PARAMETERS = new string[] {
            "modelid",
            "diagramid",
            "objectid",
            "tab",
            "zoom",
            "viewid",
            "wssession",
            "portalsessionid",
            "currentuserid",
            "scorecardid",
            "seriesid",
            "periodid"
        };

        /// <summary>
        /// Maps the "menu" prefix to the configuration namespace; every XPath query in this class
        /// uses it, so configuration elements in any other namespace are not found.
        /// </summary>
        private XmlNamespaceManager namespaceManager;

        /// <summary>
        /// Declares three arguments with types object, string and dictionary`2; the configuration
        /// stays untyped because it may be a single document or an array.
        /// </summary>
        public reportsmenu(
            IFunctionArguments args, 
            IContextManager context, 
            IDictionary<string, object> contextArguments)
                : base(args, context, contextArguments, 3, new string[] { "object", "string", "dictionary`2" }, false)
        {
            // Built once per instance and reused by every tag lookup in evaluate and the read
            // helpers.
            namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("menu", REPORTS_MENU_CONFIGURATION_NAMESPACE);
        }

        public override object evaluate()
        {
            object configObject = ((object[])this.parameters)[0];
            XDocument[] configurations = null;
            // A single document is wrapped in a one-element array so the loop below handles both
            // accepted forms the same way; any other type throws.
            if (configObject is XDocument)
            {
                configurations = new XDocument[] { (XDocument)configObject };
            }
            else if (configObject is XDocument[])
            {
                configurations = (XDocument[])configObject;
            }
            else
            {
                throw new Exception("Reports configuration must be either string or array of strings in ReportsMenu function");
            }
            String viewXmlUrl = (String)((object[])this.parameters)[1];
            Dictionary<String, Object> variables = (Dictionary<String, Object>)((object[])this.parameters)[2];

            // Writes into the caller's dictionary, so the session id stays there after the call
            // and is visible to tag expressions and to the "wssession" passed parameter.
            variables["wssession"] = context.getWebServicesClient().getWebServiceSessionId();

            // Produce report menu DataSet (reportitems)
            List<String> columns = new List<string>();
            // The row built below lists its values in this same order, so adding, removing or
            // moving a column means changing both places together.
            columns.Add("reportname");
            columns.Add("reporturl");
            columns.Add("passparameters");
            columns.Add("availabletabs");
            columns.Add("visibility");
            columns.Add("waitanimation");
            columns.Add("visiblemessage");
            columns.Add("disabledmessage");
            columns.Add("order");
            columns.Add("target");
            columns.Add("width");
            columns.Add("height");
            columns.Add("scroll");
            columns.Add("preventcaching");
            columns.Add("x");
            columns.Add("y");

            DataSet reportMenuDataSet = new DataSet(columns.ToArray());

            foreach (XDocument config in configurations)
            {

                // Only menuitem elements directly under a reportsmenu root are selected; items
                // from all configurations go into one DataSet in document order.
                XElement[] reportMenuItems = config.XPathSelectElements("/menu:reportsmenu/menu:menuitem", namespaceManager).ToArray();
                foreach (XElement reportMenuItem in reportMenuItems)
                {

                    // Visibility
                    String visibility = readMenuItemTagAsString(reportMenuItem, "visibility", "visible", variables);
                    // Normalising makes " Disabled " become "disabled"; a missing tag defaults to
                    // "visible", and any other value aborts the whole menu.
                    visibility = visibility.ToLower().Replace(" ", "");
                    if (visibility != "visible" && visibility != "disabled" && visibility != "hidden")
                    {
                        throw new Exception("Visibility must be \"visible, \"disabled\" or \"hidden\" in report menu configuration.");
                    }
                    // Hidden items are skipped before any further tag is read, so their other
                    // tags, expressions included, are never evaluated.
                    if (visibility == "hidden")
                    {
                        continue;
                    }

                    // Access Rights
                    Boolean accessRights = readMenuItemTagAsBoolean(reportMenuItem, "accessrights", true, variables);
                    // accessrights is always evaluated as an expression and defaults to true when
                    // absent; a false result drops the item silently.
                    if (!accessRights)
                    {
                        continue;
                    }
                    
                    // Available tabs
                    String availableTabsStr = readMenuItemTagAsString(reportMenuItem, "availabletabs", "", variables);
                    availableTabsStr = availableTabsStr.ToLower().Replace(" ", "");
                    // "Tab1, Tab2," becomes "tab1,tab2," and splits to ["tab1","tab2"], with empty
                    // entries removed.
                    string[] availableTabs = availableTabsStr.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);


                    // Report item only if active tab is an available tab
                    if (variables.ContainsKey("tab") && !availableTabs.Contains(((String)variables["tab"]).ToLower()))
                    {
                        // When a "tab" variable exists, an item whose availabletabs is empty or
                        // missing is never shown, since nothing matches; when no "tab" variable
                        // exists, the tab list is ignored.
                        continue;
                    }

                    // passparameters
                    String passedParameters = readMenuItemTagAsString(reportMenuItem, "passparameters", "", variables);
                    passedParameters = passedParameters.ToLower().Replace(" ", "");
                    // Parsed the same way as availabletabs: lower-cased, spaces removed, split on
                    // commas.
                    string[] passedParametersArr = passedParameters.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);


                    // reportname
                    String reportName = readMenuItemTagAsString(reportMenuItem, "reportname", "", variables);
                    reportName = reportName.Trim();
                    // An empty name after trimming aborts the whole menu, not just this item.
                    if (string.IsNullOrEmpty(reportName))
                    {
                        throw new Exception("Report name must not be empty");
                    }

                    // reporturl
                    String reportUrl = readMenuItemTagAsString(reportMenuItem, "reporturl", "", variables);

                    List<String> passedParamStrList = new List<string>();
                    foreach (string p in passedParametersArr)
                    {
                        // Every listed parameter must be one of AVAILABLE_PASSED_PARAMETERS; one
                        // unknown name fails the whole evaluation.
                        if (!AVAILABLE_PASSED_PARAMETERS.Contains(p))
                        {
                            throw new Exception("Passed parameter \"" + p + "\" is unknown");
                        }
                        // A variable absent from variables gives an empty value, and values are
                        // appended without URL encoding.
                        Object value;
                        variables.TryGetValue(p, out value);
                        passedParamStrList.Add(p + "=" + value);
                    }
                    // Example: reporturl "r.aspx" with passparameters "modelid, tab", modelid 5
                    // and tab "Main" gives "r.aspx?modelid=5&tab=Main". "r.aspx?a=1" gets "&"
                    // appended first. "r.aspx?" has no "=", so neither branch runs and the
                    // parameters follow the "?" directly.
                    if (passedParamStrList.Count > 0)
                    {
                        if (reportUrl.Contains("?") && reportUrl.Contains("=") && !reportUrl.EndsWith("&")){
                            reportUrl += "&";
                        } else if (!reportUrl.Contains("?") && !reportUrl.Contains("=") && !reportUrl.EndsWith("?")){
                            reportUrl += "?";
                        }
                    }

                    // Defaults for absent tags: waitanimation false, order -1, width 800, height
                    // 600, scroll and preventcaching true, x and y 100. passparameters and
                    // availabletabs are stored in their normalised form.
                    Object[] reportMenuItemRow = new Object[] {
                        reportName,
                        reportUrl + string.Join("&", passedParamStrList),
                        passedParameters,
                        availableTabsStr,
                        visibility,
                        readMenuItemTagAsBoolean(reportMenuItem, "waitanimation", false, variables),
                        readMenuItemTagAsString(reportMenuItem, "visiblemessage", "", variables),
                        readMenuItemTagAsString(reportMenuItem, "disabledmessage", "", variables),
                        readMenuItemTagAsInteger(reportMenuItem, "order", -1, variables),
                        readMenuItemTagAsString(reportMenuItem, "target", "", variables),
                        readMenuItemTagAsInteger(reportMenuItem, "width", 800, variables),
                        readMenuItemTagAsInteger(reportMenuItem, "height", 600, variables),
                        readMenuItemTagAsBoolean(reportMenuItem, "scroll", true, variables),
                        readMenuItemTagAsBoolean(reportMenuItem, "preventcaching", true, variables),
                        readMenuItemTagAsInteger(reportMenuItem, "x", 100, variables),
                        readMenuItemTagAsInteger(reportMenuItem, "y", 100, variables),
                    };

                    reportMenuDataSet.addRow(reportMenuItemRow);
                }

            }

            // Produce view XML

            Dictionary<String, Object> viewProperties = new Dictionary<string, object>();
            // The view template reads the menu rows under the name "reportitems".
            viewProperties.Add("reportitems", reportMenuDataSet);

            Dictionary<String, String> applicationSettings = context.getApplicationSettings();
            String viewXml = "";
            // The template is disposed once its contents have been read.
            using (TemplateFile viewTemplate = new TemplateFile(viewXmlUrl, null, viewProperties, (DynamicWebViewsContext)(object)context))
            {
                viewXml = viewTemplate.getContents();
            }

            return viewXml;

        }


        /// <summary>
        /// Returns the default when the tag is absent. Tag text is evaluated as an expression only
        /// when its expression attribute is exactly "true", case-sensitive, so "True" returns the
        /// raw text.
        /// </summary>
        private String readMenuItemTagAsString(XElement menuItem, String property, String defaultValue, Dictionary<String, Object> expressionArguments)
        {

            XElement el = menuItem.XPathSelectElement("menu:" + property, namespaceManager);
            if (el == null)
            {
                return defaultValue;
            }
            XAttribute expressionAttribute = el.Attribute("expression");
            Boolean isExpression = false;
            if (expressionAttribute != null) {
                isExpression = (expressionAttribute.Value == "true");
            }
            String value = el.Value;
            if (value == null)
            {
                value = "";
            }
            if (!isExpression){
                return value;
            }
            return context.getExpressionEngine().evaluateExpressionAsString(value, expressionArguments);

        }

        /// <summary>
        /// Unlike the string reader, this always evaluates the tag text as an expression and
        /// ignores the expression attribute, so a literal value must itself be a valid boolean
        /// expression.
        /// </summary>
        private Boolean readMenuItemTagAsBoolean(XElement menuItem, String property, Boolean defaultValue, Dictionary<String, Object> expressionArguments)
        {
            XElement el = menuItem.XPathSelectElement("menu:" + property, namespaceManager);
            if (el == null)
            {
                return defaultValue;
            }
            String value = el.Value;
            try
            {
                return context.getExpressionEngine().evaluateExpressionAsBoolean(value, expressionArguments);
            }
            catch (Exception ex)
            {
                // The tag name is added to the message and the engine's error is kept as the inner
                // exception.
                throw new Exception("Tag \"" + property + "\" value was not evaluated as boolean", ex);
            }
        }

        /// <summary>
        /// Always evaluates the tag text as an expression, like the boolean reader, and returns a
        /// long; failures are rethrown naming the tag.
        /// </summary>
        private long readMenuItemTagAsInteger(XElement menuItem, String property, long defaultValue, Dictionary<String, Object> expressionArguments)
        {
            XElement el = menuItem.XPathSelectElement("menu:" + property, namespaceManager);
            if (el == null)
            {
                return defaultValue;
            }
            String value = el.Value;
            try
            {
                return context.getExpressionEngine().evaluateExpressionAsInteger(value, expressionArguments);
            }
            catch (Exception ex)
            {
                throw new Exception("Tag \"" + property + "\" value was not evaluated as integer", ex);
            }
        }

    }

}
