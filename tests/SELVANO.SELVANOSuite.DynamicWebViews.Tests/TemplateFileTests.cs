using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.DynamicWebViews;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.DynamicWebViews.Tests
{
    /// <summary>
    /// Templates on disk rendered as 018's DynamicWebViewsHttpHandler renders them: the file store made from the
    /// templates folder with the suffixes "tpl" and "", the settings plus the caller's session id, the request's
    /// parameters in a dictionary, and one TemplateFile for the requested template.
    /// </summary>
    public class TemplateFileTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "dwv-" + Guid.NewGuid().ToString("N"));

        public TemplateFileTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "views"));
            write("page",
                "<#parameter inputname=\"title\">\r\n" +
                "<#par inputname=\"count\" datatype=\"integer\" defaultvalue=\"2\" validation=\"[value] > 0\" validationmessage=\"Give a positive count.\">\r\n" +
                "<#variable name=\"letters\" value==\"Array('a', 'b', 'c')\">\r\n" +
                "<h1><#title></h1><p><#exp value==\"[count] * 21\"><#exp visible==\"[count] > 5\" value=\"many\"></p>\r\n" +
                "<ul><#loop list==\"[letters]\" loopparameter=\"letter\" tpl=\"views/item\" filter=\"[letter] != 'b'\" sortvalue=\"0 - [loopindex]\"></ul>\r\n" +
                "<#template tpl=\"views/footer\" passallparameters=\"true\">");
            write("views/item", "<#templatesettings allinputdataasparameters=\"true\">\r\n<li><#loopindex>:<#letter></li>");
            write("views/footer", "<#parameter inputname=\"title\">\r\n<footer><#title> <#template tpl=\"sign\"></footer>");
            write("views/sign", "(<#exp value==\"templatepath() + '|' + templatename()\">)");
            write("table",
                "<#templatesettings contenttype=\"text/csv\" contentdisposition=\"attachment\" filename=\"people.csv\">\r\n" +
                "<#dataset data==\"AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'age')), 'ann', 31), 'bob', 25)\" headertemplate=\"views/head\" rowtemplate=\"views/row\" footertemplatedata=\"end\">");
            write("views/head", "<#templatesettings allinputdataasparameters=\"true\">\r\n<#columnheader_1>;<#columnheader_2>\r\n");
            write("views/row", "<#templatesettings allinputdataasparameters=\"true\">\r\n<#name>;<#age>\r\n");
            write("menu",
                "<#parameter inputname=\"reportitems\">\r\n" +
                "<#dataset data==\"[reportitems]\" rowtemplate=\"views/menuitem\">");
            write("views/menuitem", "<#templatesettings allinputdataasparameters=\"true\">\r\n<a href=\"<#reporturl>\"><#reportname></a>");
            write("withmenu",
                "<#parameter inputname=\"menu\">\r\n" +
                "<nav><#exp value==\"ReportsMenu(XmlDocument([menu]), 'menu', templateparameters())\"></nav>");
            write("nested", "<div><#exp value==\"DynamicWebView('views/footer', Array('title'), Array('inner'))\"></div>");
            write("broken", "<#template tpl=\"views/nosuch\">");
            write("badexpression", "<#exp value==\"1 + \">");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void write(string name, string contents)
        {
            File.WriteAllText(Path.Combine(root, name + ".tpl"), contents);
        }

        private TemplateFile render(string tpl, Dictionary<string, object> parameters, string webServicesAddress = null)
        {
            Dictionary<string, string> applicationSettings = new Dictionary<string, string>();
            applicationSettings["dwvtemplatesphysicalpath"] = root;
            applicationSettings["templatecaching"] = "true";
            applicationSettings["sessionid"] = "5e55-10n";
            if (webServicesAddress != null)
            {
                // the SELVANO Web Services stand-in and the session its data lists
                applicationSettings["qprwebserviceaddress"] = webServicesAddress;
                applicationSettings["sessionid"] = "test-session-1";
            }
            FileStore fileStore = new FileStore(root, new List<string> { "tpl", "" }, FileStoreMode.Cache, false);
            DynamicWebViewsContext context = new DynamicWebViewsContext(applicationSettings, fileStore);
            using (TemplateFile templateFile = new TemplateFile(tpl, null, parameters, context))
            {
                return templateFile;
            }
        }

        [Fact]
        public void RendersParametersVariablesLoopAndNestedTemplates()
        {
            TemplateFile page = render("page", new Dictionary<string, object> { { "title", "Hello" } });
            Assert.Equal("<h1>Hello</h1><p>42</p>\r\n<ul><li>1:c</li><li>0:a</li></ul>\r\n<footer>Hello (/views|sign)</footer>", page.getContents());
            Assert.Equal("text/html", page.getContentType());
        }

        [Fact]
        public void RendersDatasetWithTemplateSettings()
        {
            TemplateFile table = render("table", null);
            Assert.Equal("name;age\r\nann;31\r\nbob;25\r\nend", table.getContents());
            Assert.Equal("text/csv", table.getContentType());
            Assert.Equal("attachment", table.getContentDispositionType());
            Assert.Equal("people.csv", table.getFileName());
        }

        [Fact]
        public void DynamicWebViewFunctionRendersAnotherTemplate()
        {
            Assert.Equal("<div><footer>inner (views|sign)</footer></div>", render("nested", null).getContents());
        }

        [Fact]
        public void ReportsMenuListsTheItemsShownOnTheTab()
        {
            string menu =
                "<menu:reportsmenu xmlns:menu='http://www.selvano.com/SELVANOSuite/ReportsMenu'>" +
                "<menu:menuitem><menu:reportname>Sales</menu:reportname><menu:reporturl>sales.html</menu:reporturl>" +
                "<menu:passparameters>tab, xsession</menu:passparameters><menu:availabletabs>overview, costs</menu:availabletabs></menu:menuitem>" +
                "<menu:menuitem><menu:reportname expression='true'>'Costs of ' + [tab]</menu:reportname><menu:reporturl>costs.html?a=1</menu:reporturl>" +
                "<menu:passparameters>tab</menu:passparameters><menu:availabletabs>overview</menu:availabletabs></menu:menuitem>" +
                "<menu:menuitem><menu:reportname>Other tab</menu:reportname><menu:availabletabs>details</menu:availabletabs></menu:menuitem>" +
                "<menu:menuitem><menu:reportname>Hidden</menu:reportname><menu:visibility>hidden</menu:visibility><menu:availabletabs>overview</menu:availabletabs></menu:menuitem>" +
                "<menu:menuitem><menu:reportname>Denied</menu:reportname><menu:accessrights>[tab] == 'details'</menu:accessrights><menu:availabletabs>overview</menu:availabletabs></menu:menuitem>" +
                "</menu:reportsmenu>";
            TemplateFile page = render("withmenu", new Dictionary<string, object> { { "menu", menu }, { "tab", "overview" } });
            Assert.Equal("<nav><a href=\"sales.html?tab=overview&xsession=5e55-10n\">Sales</a><a href=\"costs.html?a=1&tab=overview\">Costs of overview</a></nav>", page.getContents());
        }

        [Fact]
        public void LoopOverAQueryPassesEachObjectsAttributesAsAnArray()
        {
            write("processes", "<#loop query=\"[PG.1].subobjects\" criteria=\"typename=\\\"Process\\\"\" sortby=\"name\" attributes=\"name, cost\" tpl=\"views/process\">");
            write("views/process", "<#templatesettings allinputdataasparameters=\"true\">\r\n<#exp value=\"{attributesasarray}\">;");
            System.ServiceModel.ServiceHost host = SelvanoWebServices.Program.Start(0, null);
            try
            {
                Assert.Equal("Check credit,80;Receive order,120;Ship goods,200.5;", render("processes", null, host.BaseAddresses[0] + "wshttp").getContents());
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ErrorsNameTheTagAndTheCause()
        {
            ContextException missingParameter = Assert.Throws<ContextException>(() => render("page", null));
            Assert.Contains("Parameter \"title\" is not provided", allMessages(missingParameter));
            ContextException invalidParameter = Assert.Throws<ContextException>(() => render("page", new Dictionary<string, object> { { "title", "x" }, { "count", "-1" } }));
            Assert.Contains("Parameter \"count\" value is not valid. Give a positive count.", allMessages(invalidParameter));

            ContextException missingTemplate = Assert.Throws<ContextException>(() => render("broken", null));
            Assert.Contains("<#template tpl=\"views/nosuch\">", allMessages(missingTemplate));
            Assert.Contains("was not found", allMessages(missingTemplate));

            ContextException badExpression = Assert.Throws<ContextException>(() => render("badexpression", null));
            Assert.Contains("Error in processing parameter \"value\"", allMessages(badExpression));
        }

        private static string allMessages(Exception e)
        {
            string result = "";
            for (; e != null; e = e.InnerException)
            {
                ContextException contextException = e as ContextException;
                result += e.Message + (contextException != null ? " [" + contextException.contextType + ": " + contextException.contextName + "]" : "") + "\n";
            }
            return result;
        }
    }
}
