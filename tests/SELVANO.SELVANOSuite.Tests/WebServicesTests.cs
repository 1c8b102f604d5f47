using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.ImpactAnalysis;
using SELVANO.SELVANOSuite.QuaveFen;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.Tests
{
    /// <summary>Starts the SELVANO Web Services stand-in (stubs/SelvanoWebServices) with its shipped data.</summary>
    public sealed class SelvanoServer : IDisposable
    {
        public readonly ServiceHost Host = SelvanoWebServices.Program.Start(0, null);

        public string Address(string endpoint)
        {
            return Host.BaseAddresses[0] + endpoint;
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// The web-service functions, the impact analysis and the two clients, through QuaveFenContext as the QuaveFen
    /// handlers build it, against the stand-in.
    /// </summary>
    public class WebServicesTests : IClassFixture<SelvanoServer>
    {
        private readonly SelvanoServer server;

        public WebServicesTests(SelvanoServer server)
        {
            this.server = server;
        }

        // The session the stand-in's data file lists for anna; the default sign-in mode passes it on.
        private static Dictionary<string, string> settings(string address)
        {
            return new Dictionary<string, string> { { "qprwebserviceaddress", address }, { "sessionid", "test-session-1" } };
        }

        private static T eval<T>(Dictionary<string, string> settings, string expression)
        {
            using (var context = new QuaveFenContext(settings, new[] { ContextService.WebServices, ContextService.ExpressionEngine }))
            {
                return context.getExpressionEngine().evaluateExpression<T>(expression, new Dictionary<string, object>());
            }
        }

        [Fact]
        public void QueryFunctions()
        {
            var wshttp = settings(server.Address("wshttp"));
            Assert.Equal(400.5, eval<double>(wshttp, "QueryObjectsSum('[PG.1].subobjects', 'typename=\"Process\"', 'cost')"));
            Assert.Equal(2, eval<int>(wshttp, "QueryObjectsCount('[PG.1].subobjects', 'typename=\"Process\" AND cost>=100')"));
            Assert.Equal(new object[] { "Check credit", "Receive order", "Ship goods" }, eval<DataArray>(wshttp, "QueryObjects('[PG.1].subobjects', 'typename=\"Process\"', 'name', 'name')").getData().ToArray());

            DataSet owners = eval<DataSet>(wshttp, "From('[PG.1].subobjects', 'typename=\"Process\" AND NOT (name=\"Check credit\")', 'cost', 'name, name(\"owner\", as=\"ownername\")')");
            Assert.Equal(2, owners.rowsCount());
            Assert.Equal("Receive order", owners.getCell("name", 0));
            Assert.Equal("Sales", owners.getCell("ownername", 1));

            // Measure values, read from the measure's structured values.
            Assert.Equal(100.0, eval<double>(wshttp, "MetricsMeasureValue('SC.1', 'REV', 'value', 'ACT', 'SC.P1')"));
            Assert.Equal("SC.P2", eval<string>(wshttp, "LatestValuePeriod('SC.1.1', 'ACT')"));
        }

        [Fact]
        public void SearchWithNotAndSubAttributes()
        {
            var wshttp = settings(server.Address("wshttp"));
            string search = "<executesearch xmlns=\"http://www.selvano.com/SELVANOSuite/ExecuteSearch\"><scopepart query=\"[PG.1].subobjects\"><attribute name=\"name\"/>" +
                "<criteria type=\"not\"><criteria type=\"comparison\" attribute=\"cost\" comparisontype=\"&gt;\" number=\"100\"/></criteria></scopepart></executesearch>";
            Assert.Equal(new object[] { "PG.1.11", "PG.1.20", "PG.1.21" }, eval<DataArray>(wshttp, "ExecuteSearch(XmlDocument('" + search + "'))").getData().ToArray());
            // scope parts combined with not: the second part's objects leave the first part's
            string notSales = search.Replace("<executesearch ", "<executesearch scopecombining=\"not\" ").Replace("</scopepart>", "</scopepart><scopepart query=\"[PG.1].subobjects\">" +
                "<attribute name=\"name\"/><criteria type=\"comparison\" attribute=\"name\" comparisontype=\"is\" matchcase=\"true\" text=\"Sales\"/></scopepart>");
            Assert.Equal(new object[] { "PG.1.11", "PG.1.21" }, eval<DataArray>(wshttp, "ExecuteSearch(XmlDocument('" + notSales + "'))").getData().ToArray());

            DataSet steps = eval<DataSet>(wshttp, "SubAttributesAsDataSet('PG.1.10', 'steps', Array('name', 'input_kind'))");
            Assert.Equal("Open mail", steps.getCell("name", 0));
            Assert.Equal("letter", steps.getCell("input_kind", 0));
        }

        [Fact]
        public void AttributesAndBinaryData()
        {
            // Signs in with the common account over SOAP.
            var wshttp = settings(server.Address("wshttp"));
            wshttp["qprauthenticationmode"] = "commonqprauthentication";
            wshttp["username"] = "anna";
            wshttp["password"] = "anna-pw";
            Assert.Equal("Orders arrive by mail and web.", eval<string>(wshttp, "GetAttribute('PG.1.10', 'description')"));
            Assert.Equal("Receive order; Check credit", eval<string>(wshttp, "GetAttribute('PG.1.10,PG.1.11', 'name', '', '', '; ')"));
            Assert.Equal("Sales", eval<string>(wshttp, "GetAttribute('PG.1.11', 'name', '', 'next,owner')"));
            Assert.Equal("http://127.0.0.1/portal/?objectid=PG.1.10&view=diagram", eval<string>(wshttp, "GetPortalUrl('PG.1.10', 'diagram')"));
            Assert.True(eval<bool>(wshttp, "BelongsToGroup('Designers')"));
            Assert.False(eval<bool>(wshttp, "BelongsToGroup('Viewers')"));

            DataFile file = eval<DataFile>(wshttp, "QPREmbeddedFileData('PG.1.10', 'instructions')");
            Assert.StartsWith("Order handling instructions", Encoding.UTF8.GetString(file.getData()));
            DataFile graph = eval<DataFile>(wshttp, "QPRGraphData('PG.1.10')");
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, graph.getData().Take(4).ToArray());

            // The webhttp client reads the same data (under Mono only calls whose values need no escaping, see README).
            var webhttp = settings(server.Address("webhttp"));
            Assert.Equal("Orders arrive by mail and web.", eval<string>(webhttp, "GetAttribute('PG.1.10', 'description')"));
            Assert.Equal(file.getData(), eval<DataFile>(webhttp, "QPREmbeddedFileData('PG.1.10', 'instructions')").getData());
        }

        [Fact]
        public void ImpactAnalysisRun()
        {
            var configuration = new ImpactAnalysisConfiguration
            {
                modelsQuery = "[PG.1]",
                connections = new[]
                {
                    new[]
                    {
                        new ImpactAnalysisNode { elementTypes = new[] { "Process" }, filter = "cost>100", connectionToNext = new[] { "owner" }, attributes = new[] { "name" }, attributeLabels = new[] { "Process" } },
                        new ImpactAnalysisNode { elementTypes = new[] { "OrganizationItem" }, attributes = new[] { "name" }, attributeLabels = new[] { "Unit" } }
                    }
                }
            };
            using (var context = new QuaveFenContext(settings(server.Address("wshttp")), new[] { ContextService.WebServices, ContextService.Logger }))
            {
                ResultDataTable table = new ImpactAnalysisReport(configuration, context).runReport();
                // Processes costing over 100 and the units that own them, one row per pair, keyed by their symbols.
                Assert.Equal(new[] { "Process", "Unit" }, table.headers.Last().cells.Select(c => c.label).ToArray());
                Assert.Equal(new[] { "P10 O20 Receive order Sales", "P12 O20 Ship goods Sales" },
                    table.rows.Select(r => r.leftIdentifier + " " + r.rightIdentifier + " " + string.Join(" ", r.cells.Select(c => c.formattedValue))).OrderBy(r => r).ToArray());
            }
        }

        [Fact]
        public void ImpactAnalysisWithLinksDatesAndALaterMatchingLevel()
        {
            var configuration = new ImpactAnalysisConfiguration
            {
                modelsQuery = "[PG.1]",
                columnFormats = new[] { new[] { "string" }, new[] { "date" } },
                connections = new[]
                {
                    new[]
                    {
                        new ImpactAnalysisNode { elementTypes = new[] { "Process" }, filter = "cost>150", connectionToNext = new[] { "owner" }, attributes = new[] { "name", "created" }, attributeLabels = new[] { "Process", "Created" } },
                        new ImpactAnalysisNode { elementTypes = new[] { "OrganizationItem" }, matchingLevel = 3, attributes = new[] { "name" }, attributeLabels = new[] { "Unit" }, portalLinkAttributes = new[] { "name" } }
                    }
                }
            };
            using (var context = new QuaveFenContext(settings(server.Address("wshttp")), new[] { ContextService.WebServices, ContextService.Logger }))
            {
                ResultDataTableCell[] cells = new ImpactAnalysisReport(configuration, context).runReport().rows.Single().cells;
                Assert.Equal(new[] { "Ship goods", "2024-04-11", "Sales" }, cells.Select(c => c.rawValue).ToArray());
                Assert.Equal(new DateTime(2024, 4, 11).ToString(), cells[1].formattedValue);
                Assert.EndsWith(">Sales</a>", cells[2].formattedValue);
            }
        }

        [Fact]
        public void ErrorsReachTheCaller()
        {
            var wrongPassword = settings(server.Address("wshttp"));
            wrongPassword["qprauthenticationmode"] = "commonqprauthentication";
            wrongPassword["username"] = "anna";
            wrongPassword["password"] = "wrong";
            Assert.Contains("Login failed", Assert.ThrowsAny<Exception>(() => eval<string>(wrongPassword, "GetAttribute('PG.1.10', 'name')")).ToString());

            var unknownSession = settings(server.Address("wshttp"));
            unknownSession["sessionid"] = "0a1b2c3d";
            Assert.Contains("is not valid", Assert.ThrowsAny<Exception>(() => eval<string>(unknownSession, "GetAttribute('PG.1.10', 'name')")).ToString());

            // Nothing listens on the stopped server's port.
            string address;
            using (var stopped = new SelvanoServer())
            {
                address = stopped.Address("webhttp");
            }
            Assert.IsType<EndpointNotFoundException>(Assert.ThrowsAny<Exception>(() => eval<string>(settings(address), "GetAttribute('PG.1.10', 'name')")).InnerException.InnerException);
        }
    }
}
