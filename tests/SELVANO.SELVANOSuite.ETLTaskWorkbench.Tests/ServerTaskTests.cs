using System;
using System.Collections.Generic;
using System.ServiceModel;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;
using Xunit;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tests
{
    /// <summary>Starts the SELVANO Web Services stand-in (stubs/SelvanoWebServices) with its shipped data.</summary>
    public sealed class SelvanoServer : IDisposable
    {
        public readonly ServiceHost Host = SelvanoWebServices.Program.Start(0, null);

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// Tasks that write to the SELVANO Web Services stand-in and to the modelling client's stand-in, run by ExecuteTasks
    /// in a context that starts those services from its settings.
    /// </summary>
    public class ServerTaskTests : IClassFixture<SelvanoServer>
    {
        private readonly SelvanoServer server;

        public ServerTaskTests(SelvanoServer server)
        {
            this.server = server;
            Assert.NotNull(typeof(TaskEngine).Assembly);
        }

        private QuaveFenContext newContext(params ContextService[] services)
        {
            // The session the stand-in's data file lists for anna; the modelling client signs in with her name.
            Dictionary<string, string> settings = new Dictionary<string, string> {
                { "qprwebserviceaddress", server.Host.BaseAddresses[0] + "wshttp" }, { "sessionid", "test-session-1" },
                { "username", "anna" }, { "loglevel", "information" } };
            return new QuaveFenContext(settings, services);
        }

        private static string names(ResultSet result)
        {
            List<string> names = new List<string>();
            foreach (ResultObject o in result.ChildElements ?? new ResultObject[0])
            {
                foreach (GenericElement e in o.ChildElements) names.Add(((ValueElement)e).Value);
            }
            return string.Join(",", names);
        }

        [Fact]
        public void CreateOrUpdateThenDeleteObjects()
        {
            string tasks = TaskFileTests.taskFile(
                "<commonparameters>" +
                "  <parameter name='rows' expression=\"AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'cost')), 'Check credit', '95'), 'Pack goods', '40')\" />" +
                "</commonparameters>" +
                // Check credit is found and updated; Pack goods is not found and is created under the model.
                "<webservicescreateorupdate>" +
                "  <headerproperty name='sourcedataset' expression='[rows]' />" +
                "  <headerproperty name='identifierquery' value='[PG.1].subobjects' />" +
                "  <headerproperty name='createnamespace' value='PG.1' />" +
                "  <rowproperty name='identifiercriteria' expression=\"'name=&quot;' + [name] + '&quot;'\" />" +
                "  <attribute name='typename' value='Process' />" +
                "  <attribute name='name' expression='[name]' />" +
                "  <attribute name='parentelementid' value='PG.1' />" +
                "  <attribute name='cost' expression='[cost]' />" +
                "  <attribute name='symbol' expression=\"'S-' + [cost]\" setseparately='true' />" +
                "  <binaryattribute name='instructions' expression=\"StringToDataFile('Step ' + [name], 'utf-8')\" mimetype=\"'text/plain'\" filename=\"[name] + '.txt'\" />" +
                "</webservicescreateorupdate>" +
                "<webservicesdeleteobject>" +
                "  <headerproperty name='sourcequery' value='[PG.1].subobjects' />" +
                "  <headerproperty name='sourcecriteria' value='typename=\"OrganizationItem\"' />" +
                "</webservicesdeleteobject>");
            using (QuaveFenContext context = newContext(ContextService.WebServices, ContextService.ExpressionEngine))
            {
                Assert.Equal("", TaskFileTests.executeTasks(context, tasks));
                IWebServicesClient client = context.getWebServicesClient();
                Assert.Equal("Check credit,Pack goods,Receive order,Ship goods", names(client.queryObjects("[PG.1].subobjects", "", "name", "name", "")));
                Assert.Equal("95", client.getAttributeAsString("PG.1.11", "cost", ""));
                Assert.Equal("S-95", client.getAttributeAsString("PG.1.11", "symbol", ""));
                string created = client.queryObjects("[PG.1].subobjects", "name=\"Pack goods\"", "", "name", "").ChildElements[0].Id;
                Assert.Equal("40", client.getAttributeAsString(created, "cost", ""));
                Assert.Equal("S-40", client.getAttributeAsString(created, "symbol", ""));
                BinaryData instructions = client.getBinaryData(created, "instructions", "");
                Assert.Equal("Step Pack goods", System.Text.Encoding.UTF8.GetString(instructions.Content));
                Assert.Equal("Pack goods.txt", instructions.FileName);
            }
        }

        [Fact]
        public void HeaderPropertyOverridesACommonParameterOfTheSameName()
        {
            string tasks = TaskFileTests.taskFile(
                "<commonparameters><parameter name='identifierquery' value='[PG]' /></commonparameters>" +
                "<webservicescreateorupdate>" +
                "  <headerproperty name='identifierquery' value='[PG.1.10]' />" +
                "  <headerproperty name='sourcedataset' expression=\"AddDatasetRow(CreateDataset(Array('note')), 'Found by ' + [identifierquery])\" />" +
                "  <attribute name='note' expression='[note]' />" +
                "</webservicescreateorupdate>");
            using (QuaveFenContext context = newContext(ContextService.WebServices, ContextService.ExpressionEngine))
            {
                Assert.Equal("", TaskFileTests.executeTasks(context, tasks));
                Assert.Equal("Found by [PG.1.10]", context.getWebServicesClient().getAttributeAsString("PG.1.10", "note", ""));
            }
        }

        [Fact]
        public void CreateCopyThenUpdateTheCopy()
        {
            // The first row finds no object and copies Ship goods under the repository; the second finds that copy.
            string tasks = TaskFileTests.taskFile(
                "<webservicescreatecopy>" +
                "  <headerproperty name='sourcedataset' expression=\"AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'cost')), 'Express shipping', '250'), 'Express shipping', '300')\" />" +
                "  <headerproperty name='createcopyobjectids' value='PG.1.12' />" +
                "  <headerproperty name='identifierquery' value='[PG].subobjects' />" +
                "  <rowproperty name='identifiercriteria' expression=\"'name=&quot;' + [name] + '&quot;'\" />" +
                "  <attribute name='name' expression='[name]' />" +
                "  <attribute name='parentelementid' value='PG' />" +
                "  <attribute name='cost' expression='[cost]' />" +
                "  <binaryattribute name='instructions' expression=\"StringToDataFile('Cost ' + [cost], 'utf-8')\" mimetype=\"'text/plain'\" filename=\"'cost.txt'\" />" +
                "</webservicescreatecopy>");
            using (QuaveFenContext context = newContext(ContextService.WebServices, ContextService.ExpressionEngine))
            {
                Assert.Equal("", TaskFileTests.executeTasks(context, tasks));
                IWebServicesClient client = context.getWebServicesClient();
                ResultSet copies = client.queryObjects("[PG].subobjects", "", "", "name", "");
                Assert.Equal("Express shipping", names(copies));
                string copy = copies.ChildElements[0].Id;
                Assert.Equal("Process", client.getAttributeAsString(copy, "typename", ""));
                Assert.Equal("300", client.getAttributeAsString(copy, "cost", ""));
                Assert.Equal("Cost 300", System.Text.Encoding.UTF8.GetString(client.getBinaryData(copy, "instructions", "").Content));
            }
        }

        [Fact]
        public void CreateOrUpdateStopsWhenTheIdentifierQueryFindsSeveralObjects()
        {
            string tasks = TaskFileTests.taskFile(
                "<webservicescreateorupdate>" +
                "  <headerproperty name='sourcedataset' expression=\"AddDatasetRow(CreateDataset(Array('name')), 'Any')\" />" +
                "  <headerproperty name='identifierquery' value='[PG.1].subobjects' />" +
                "  <headerproperty name='identifiercriteria' value='typename=\"Process\"' />" +
                "  <attribute name='cost' value='1' />" +
                "</webservicescreateorupdate>");
            using (QuaveFenContext context = newContext(ContextService.WebServices, ContextService.ExpressionEngine))
            {
                Exception e = Assert.ThrowsAny<Exception>(() => TaskFileTests.executeTasks(context, tasks));
                Assert.StartsWith("Identifying query returned more than one object", TaskFileTests.innermost(e).Message);
                Assert.NotEqual("1", context.getWebServicesClient().getAttributeAsString("PG.1.12", "cost", ""));
            }
        }

        [Fact]
        public void MeasureValuesImportedRowByRowAfterAFailedMassImportAndObjectOperations()
        {
            string tasks = TaskFileTests.taskFile(
                // Error mode 4: the mass import stops at the unknown measure, the rows are then sent one by one and the
                // failing one is collected.
                "<importmeasurevalues>" +
                "  <headerproperty name='sourcedataset' expression=\"AddDatasetRow(AddDatasetRow(AddDatasetRow(CreateDataset(Array('measure', 'scorecard', 'series', 'period', 'value')), " +
                "'ORD', 'SC.1', 'ACT', 'SC.P2', 45), 'XYZ', 'SC.1', 'ACT', 'SC.P2', 1), 'REV', 'SC.1', 'ACT', 'SC.P2', 130.5)\" />" +
                "  <headerproperty name='modelid' value='SC.1' />" +
                "  <headerproperty name='errormode' value='4' />" +
                "</importmeasurevalues>" +
                "<performobjectoperation>" +
                "  <headerproperty name='objectid' expression=\"Array('PG.1.10', 'PG.1.12')\" />" +
                "  <headerproperty name='operation' value='publish' />" +
                "  <headerproperty name='options' value='notify=false' />" +
                "</performobjectoperation>");
            using (QuaveFenContext context = newContext(ContextService.WebServices, ContextService.ExpressionEngine))
            {
                Assert.Equal("", TaskFileTests.executeTasks(context, tasks));
                Assert.Contains(context.getLogger().getLog(null), line => line.StartsWith("Measure values imported (errormode 4) with following errors: [row:1, scorecard:SC.1, measure:XYZ"));
                Assert.Equal(45.0, context.getExpressionEngine().evaluateExpression<double>("MetricsMeasureValue('SC.1', 'ORD', 'value', 'ACT', 'SC.P2')", new Dictionary<string, object>()));
                Assert.Equal(130.5, context.getExpressionEngine().evaluateExpression<double>("MetricsMeasureValue('SC.1', 'REV', 'value', 'ACT', 'SC.P2')", new Dictionary<string, object>()));
                Assert.Equal("publish(notify=false)", context.getWebServicesClient().getAttributeAsString("PG.1.12", "operations", ""));
            }
        }

        [Fact]
        public void ModellingClientCreatesElementsThenDeletesOne()
        {
            string tasks = TaskFileTests.taskFile(
                // Neither process is found through the web services, so both are created in model 7 and saved.
                "<modellingclientcreateorupdate>" +
                "  <headerproperty name='modelid' value='7' />" +
                "  <headerproperty name='sourcedataset' expression=\"AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'note')), 'Label parcels', 'boxes'), 'Load truck', 'pallets')\" />" +
                "  <headerproperty name='identifierquery' value='[PG.1].subobjects' />" +
                "  <rowproperty name='identifiercriteria' expression=\"'name=&quot;' + [name] + '&quot;'\" />" +
                "  <attribute name='typename' value='Process' />" +
                "  <attribute name='name' expression='[name]' />" +
                "  <attribute name='Description' expression=\"'Uses ' + [note]\" />" +
                "</modellingclientcreateorupdate>" +
                "<modellingclientdeleteelement>" +
                "  <headerproperty name='sourceobjects' expression=\"Array('BA.7.2')\" />" +
                "</modellingclientdeleteelement>");
            using (QuaveFenContext context = newContext(ContextService.WebServices, ContextService.ModelingClient, ContextService.ExpressionEngine))
            {
                Assert.Equal("", TaskFileTests.executeTasks(context, tasks));
                IModellingClient modelling = context.getModellingClient();
                Assert.Equal("Label parcels", modelling.getProperty(7, 1, "Name"));
                Assert.Equal("Process", modelling.getProperty(7, 1, "TypeName"));
                Assert.Equal("Uses boxes", modelling.getProperty(7, 1, "Description"));
                Assert.ThrowsAny<Exception>(() => modelling.getProperty(7, 2, "Name"));
            }
        }
    }
}
