using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace SELVANO.SELVANOSuite.QuaveFen.Tests
{
    /// <summary>
    /// Requests to the handlers and services of the running web application (see WebHost), with the sample templates
    /// of 018's templates folder.
    /// </summary>
    // one host starts at a time (as in WordReportsTests): two threads reading Mono's WCF configuration at once can fail
    [Collection("WebHost")]
    public class WebApplicationTests : IClassFixture<WebHost>
    {
        private readonly WebHost host;

        public WebApplicationTests(WebHost host)
        {
            this.host = host;
        }

        private HttpWebResponse get(string pathAndQuery, string postedExpression = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host.baseAddress + pathAndQuery);
            if (postedExpression != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes("expression=" + Uri.EscapeDataString(postedExpression));
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        private static byte[] body(HttpWebResponse response)
        {
            using (response)
            using (MemoryStream memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static string text(HttpWebResponse response)
        {
            return Encoding.UTF8.GetString(body(response));
        }

        private T channel<T>(string service)
        {
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = 16 * 1024 * 1024 };
            binding.ReaderQuotas.MaxArrayLength = 16 * 1024 * 1024;
            return new ChannelFactory<T>(binding, new EndpointAddress(host.baseAddress + service + ".svc")).CreateChannel();
        }

        [Fact]
        public void DynamicWebViewsHandlerRendersTemplateWithRequestParameters()
        {
            HttpWebResponse response = get("DynamicWebViews.ashx?tpl=hello&name=World&readycookie=done");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.StartsWith("text/html", response.ContentType);
            Assert.Contains("WSERequestReady=done", response.Headers["Set-Cookie"]);
            Assert.Equal("<p>Hello World, 6 * 7 = 42</p>", text(response));
        }

        [Fact]
        public void MissingTemplateParameterGivesErrorPage()
        {
            HttpWebResponse response = get("DynamicWebViews.ashx?name=World");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            string page = text(response);
            Assert.Contains("<h1>Error occurred</h1>", page);
            Assert.Contains("Parameter &quot;tpl&quot; is missing.", page);
            // a tag's error names the tag and the template, with no message of its own
            Assert.EndsWith("<h1>Error occurred</h1>Parameter &quot;name&quot; is not provided<br /><b>Tag:</b> &lt;#parameter inputname=&quot;name&quot;&gt;<br /><b>Template:</b> hello()<br /></head></html>", text(get("DynamicWebViews.ashx?tpl=hello")));
        }

        [Fact]
        public void ExcelHandlerFillsWorkbookFromQueryString()
        {
            HttpWebResponse response = get("DynamicExcelReports.ashx?report=sales&year=2024");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("attachment; filename*=UTF-8''sales.xlsx", response.Headers["Content-Disposition"]);
            Assert.Equal(new[] { "Sales 2024", "Next year", "2025" }, cells(body(response)));
        }

        [Fact]
        public void ExcelHandlerWithoutReportGivesErrorPage()
        {
            HttpWebResponse response = get("DynamicExcelReports.ashx?year=2024");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("Parameter &quot;report&quot; is not passed to the report.", text(response));
        }

        [Fact]
        public void PowerPointHandlerFillsPresentation()
        {
            HttpWebResponse response = get("DynamicPowerPointReports.ashx?report=slides&title=Quarter");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("attachment; filename*=UTF-8''slides.pptx", response.Headers["Content-Disposition"]);
            using (PresentationDocument document = PresentationDocument.Open(new MemoryStream(body(response)), false))
            {
                string slide = document.PresentationPart.SlideParts.Single().Slide.InnerText;
                Assert.Contains("Title: Quarter", slide);
                Assert.Contains("42", slide);
                Assert.DoesNotContain("<#", slide);
            }
        }

        [Fact]
        public void ExpressionAsDatasetReturnsColumnsAndRowsOfLastLine()
        {
            HttpWebResponse response = get("ExpressionAsDataset.ashx", "people = AddDatasetRow(CreateDataset(Array('name', 'age')), 'ann', 31)\r\nAddDatasetRow([people], 'bob', 25)");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string json = text(response).Replace(" ", "").Replace("\r\n", "");
            Assert.Equal("{\"Columns\":[{\"name\":\"name\"},{\"name\":\"age\"}],\"Rows\":[[\"ann\",31],[\"bob\",25]]}", json);
        }

        [Fact]
        public void ExpressionAsDatasetRefusesOtherResults()
        {
            HttpWebResponse response = get("ExpressionAsDataset.ashx?expression=1%2B1");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("Expression result is not a dataset (result datatype is \"int32\")", text(response));
        }

        [Fact]
        public void ExpressionAsBinaryDataSendsFileOfLastLine()
        {
            // a line without a name does not rebind the name of the line before it
            HttpWebResponse response = get("ExpressionAsBinaryData.ashx?mediatype=text/plain&filename=note.txt", "a = 'ab'\n[a] + 'c'\nStringToDataFile([a] + 'd', 'utf-8')");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("text/plain", response.ContentType);
            Assert.Equal("attachment; filename*=UTF-8''note.txt", response.Headers["Content-Disposition"]);
            Assert.Equal("abd", text(response));
        }

        [Fact]
        public void BadExpressionGivesErrorPage()
        {
            HttpWebResponse response = get("ExpressionAsBinaryData.ashx?expression=1%20%2B");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.StartsWith("text/html", response.ContentType);
            string page = text(response);
            Assert.Contains("<h1>Error occurred</h1>", page);
            Assert.Contains("Error in expression &quot;1 +&quot;", page);
            Assert.Contains("Error occurred in the 1. expression", page);
        }

        [Fact]
        public void ScriptExpressionRunsByGet()
        {
            string expression = "n = RunScript(InitializeScriptEngine('<script><function name=\"twice\" parameters=\"x\"><return value=\"x * 2\"/></function></script>'), 'twice', 21)\nAddDatasetRow(CreateDataset(Array('n')), [n])";
            HttpWebResponse response = get("ExpressionAsDataset.ashx?expression=" + Uri.EscapeDataString(expression));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("{\"Columns\":[{\"name\":\"n\"}],\"Rows\":[[42]]}", text(response).Replace(" ", "").Replace("\r\n", ""));
        }

        [Fact]
        public void ExecuteTasksRunsPostedTaskFileAndLeavesItsLog()
        {
            string folder = Path.Combine(host.appFolder, "etl");
            Directory.CreateDirectory(folder);
            string tasks = "<taskconfiguration xmlns=\"http://www.selvano.com/SELVANOSuite/ETLTaskWorkbench\"><exportfiles>" +
                "<headerproperty name=\"sourcedataset\" expression=\"AddDatasetRow(CreateDataset(Array(&apos;content&apos;, &apos;target&apos;)), " +
                "StringToDataFile(&apos;exported&apos;, &apos;utf-8&apos;), &apos;" + folder + "/out.txt&apos;)\" />" +
                "<headerproperty name=\"binarydatacolumn\" value=\"content\" /><headerproperty name=\"filepathcolumn\" value=\"target\" />" +
                "</exportfiles></taskconfiguration>";
            HttpWebResponse response = get("ExpressionAsDataset.ashx", "run = ExecuteTasks('" + tasks + "', '" + folder + "/run.txt')\nCreateDataset(Array('done'))");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("exported", File.ReadAllText(Path.Combine(folder, "out.txt")));
            Assert.Contains("\tInformation\tTask exportfiles completed", File.ReadAllText(Path.Combine(folder, "TaskExecutionLog.txt")));
        }

        [Fact]
        public void ODataFiltersSortsAndPagesExpressionRows()
        {
            string data = "AddDatasetRow(AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'age')), 'ann', 31), 'bob', 25), 'cid', 40)";
            HttpWebResponse response = get("OData.ashx?query=" + Uri.EscapeDataString(data) + "&$filter=" + Uri.EscapeDataString("[age] > 26") + "&$orderby=" + Uri.EscapeDataString("age desc") + "&$skip=1&$top=5");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("{\"d\":{\"results\":[{\"name\":\"ann\",\"age\":31}],\"__count\":\"2\"}}", text(response).Replace(" ", ""));
        }

        [Fact]
        public void ExpressionEngineServiceBindsNamesInOrder()
        {
            Assert.Contains("<wsdl:operation name=\"Run\"", text(get("ExpressionEngineService.svc?wsdl")));
            IExpressionEngineService service = channel<IExpressionEngineService>("ExpressionEngineService");
            ExpressionCalculationResult result = service.Run("", new[] { "6 * 7", "[x] + 1" }, new[] { "x", "y" });
            Assert.False(result.errorOccurred);
            Assert.Equal("Integer", result.type);
            Assert.Equal("43", result.value);

            ExpressionCalculationResult table = service.Run("", new[] { "AddDatasetRow(CreateDataset(Array('n', 'd')), 'a', 1.5)" }, new[] { "t" });
            Assert.Equal("DataSet", table.type);
            Assert.Equal(new object[] { "n", "d" }, (object[])table.datasetValue[0]);
            Assert.Equal(new object[] { "a", 1.5 }, table.datasetValue[1]);

            ExpressionCalculationResult failed = service.Run("", new[] { "1", "[nosuch]" }, new[] { "a", "b" });
            Assert.True(failed.errorOccurred);
            Assert.EndsWith("Error occurred in the 2. expression", failed.errorMessage);

            FaultException<RunFault> fault = Assert.Throws<FaultException<RunFault>>(() => service.Run("", new[] { "1", "2" }, new[] { "a" }));
            Assert.Contains("Number of items in expression set variable name set was different (2 vs. 1)", fault.Detail.errorMessage);
        }

        [Fact]
        public void ExcelServiceFillsWorkbookFromNameValuePairs()
        {
            IDynamicExcelReportsService service = channel<IDynamicExcelReportsService>("DynamicExcelReportsService");
            byte[] workbook = service.Run(new[] { new[] { "report", "sales" }, new[] { "year", "1999" } });
            Assert.Equal(new[] { "Sales 1999", "Next year", "2000" }, cells(workbook));

            FaultException fault = Assert.Throws<FaultException<ReportRunFault>>(() => service.Run(new[] { new[] { "year", "1999" } }));
            Assert.Contains("Parameter &quot;report&quot; or &quot;qprtemplateid&quot; is not passed to the report.", fault.Reason.ToString());
        }

        [Fact]
        public void WebServiceHandlersServeServerData()
        {
            HttpWebResponse binary = get("GetBinaryData.ashx?xsession=test-session-1&objectid=PG.1.10&attribute=instructions");
            Assert.Equal(HttpStatusCode.OK, binary.StatusCode);
            Assert.Equal("text/plain", binary.ContentType);
            Assert.Equal("attachment; filename*=UTF-8''instructions.txt", binary.Headers["Content-Disposition"]);
            Assert.Equal("Order handling instructions: check stock before confirming.\n", text(binary));

            HttpWebResponse graph = get("GetGraph.ashx?xsession=test-session-1&objectid=PG.1&options=" + Uri.EscapeDataString("type=png"));
            Assert.Equal("image/png", graph.ContentType);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, body(graph).Take(4).ToArray());

            HttpWebResponse url = get("GetPortalUrl.ashx?xsession=test-session-1&objectid=PG.1.10&viewname=diagram");
            Assert.Equal("text/plain", url.ContentType);
            Assert.Equal("http://127.0.0.1/portal/?objectid=PG.1.10&view=diagram", text(url));

            HttpWebResponse refused = get("GetPortalUrl.ashx?xsession=other-session&objectid=PG.1.10");
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Contains("Session &quot;other-session&quot; is not valid.", text(refused));
        }

        [Fact]
        public void ODataQueriesServerObjects()
        {
            HttpWebResponse response = get("OData.ashx?xsession=test-session-1&querytype=webservice&query=" + Uri.EscapeDataString("[PG.1].subobjects")
                + "&criteria=" + Uri.EscapeDataString("typename=\"Process\"") + "&attributes=name,cost&$orderby=name&$filter=" + Uri.EscapeDataString("[cost] > 100"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("{\"d\":{\"results\":[{\"name\":\"Receiveorder\",\"cost\":120},{\"name\":\"Shipgoods\",\"cost\":200.5}],\"__count\":\"2\"}}", text(response).Replace(" ", "").Replace("\r\n", ""));

            // the server pages and sorts: the second-most-expensive process
            HttpWebResponse page = get("OData.ashx?xsession=test-session-1&querytype=webservice&query=" + Uri.EscapeDataString("[PG.1].subobjects")
                + "&criteria=" + Uri.EscapeDataString("typename=\"Process\"") + "&attributes=name,cost&$skip=1&$top=1&$orderby=" + Uri.EscapeDataString("cost desc"));
            Assert.Equal("{\"d\":{\"results\":[{\"name\":\"Receiveorder\",\"cost\":120}],\"__count\":\"1\"}}", text(page).Replace(" ", "").Replace("\r\n", ""));
        }

        [Fact]
        public void ImpactAnalysisServiceJoinsProcessesToOwners()
        {
            ImpactAnalysisConfiguration configuration = new ImpactAnalysisConfiguration
            {
                modelsQuery = "[PG.1]",
                connections = new[] { new[] {
                    new ImpactAnalysisNode { elementTypes = new[] { "Process" }, filter = "cost>100", connectionToNext = new[] { "owner" }, attributes = new[] { "name" }, attributeLabels = new[] { "Process" } },
                    new ImpactAnalysisNode { elementTypes = new[] { "OrganizationItem" }, attributes = new[] { "name" }, attributeLabels = new[] { "Unit" } } } }
            };
            IImpactAnalysisEngineService service = channel<IImpactAnalysisEngineService>("ImpactAnalysisEngineService");
            ResultDataTable table = service.Run("test-session-1", configuration);
            Assert.Equal(new[] { "Process", "Unit" }, table.headers.Last().cells.Select(c => c.label).ToArray());
            Assert.Equal(new[] { "Receive order Sales", "Ship goods Sales" }, table.rows.Select(r => string.Join(" ", r.cells.Select(c => c.formattedValue))).OrderBy(r => r).ToArray());

            FaultException<RunFault> fault = Assert.Throws<FaultException<RunFault>>(() => service.Run("test-session-1", new ImpactAnalysisConfiguration()));
            Assert.Contains("&quot;Connections&quot; is null.", fault.Detail.errorMessage);
        }

        private static string[] cells(byte[] workbook)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(new MemoryStream(workbook), false))
            {
                WorkbookPart part = document.WorkbookPart;
                var strings = part.SharedStringTablePart.SharedStringTable.Elements<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem>().Select(s => s.InnerText).ToArray();
                return part.WorksheetParts.Single().Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>()
                    .Select(c => c.DataType != null && c.DataType.Value == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString ? strings[int.Parse(c.CellValue.Text)] : c.CellValue.Text).ToArray();
            }
        }
    }
}
