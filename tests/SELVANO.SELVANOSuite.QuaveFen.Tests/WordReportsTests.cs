using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using DocumentFormat.OpenXml.Packaging;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.QuaveFen.Tests
{
    /// <summary>
    /// The Word reports of the web application with its sample template templates/letter.docx: the service and the
    /// handler's licence check through the running host, the DynamicWordReport function through a context's engine.
    /// </summary>
    [Collection("WebHost")]
    public class WordReportsTests : IClassFixture<WebHost>
    {
        private readonly WebHost host;

        public WordReportsTests(WebHost host)
        {
            this.host = host;
        }

        private static string[] paragraphs(byte[] docx)
        {
            using (WordprocessingDocument document = WordprocessingDocument.Open(new MemoryStream(docx), false))
            {
                return document.MainDocumentPart.Document.Body.Elements<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText).ToArray();
            }
        }

        [Fact]
        public void ServiceFillsLetterOrFaults()
        {
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = 16 * 1024 * 1024 };
            IDynamicWordReportsService service = new ChannelFactory<IDynamicWordReportsService>(binding, new EndpointAddress(host.baseAddress + "DynamicWordReportsService.svc")).CreateChannel();
            Assert.Equal(new[] { "Dear Ann,", "6 * 7 = 42" }, paragraphs(service.Run(new[] { new[] { "report", "letter" }, new[] { "name", "Ann" } })));

            FaultException<ReportRunFault> fault = Assert.Throws<FaultException<ReportRunFault>>(() => service.Run(new[] { new[] { "report", "letter" } }));
            Assert.Contains("Parameter &quot;name&quot; is not provided to the report", fault.Reason.ToString());
        }

        [Fact]
        public void HandlerRefusesWithoutAsposeLicence()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host.baseAddress + "DynamicWordReports.ashx?report=letter&name=Ann");
            WebException refused = Assert.Throws<WebException>(() => request.GetResponse());
            HttpWebResponse response = (HttpWebResponse)refused.Response;
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Contains("Cannot find license &#39;Aspose.Words.NET.lic&#39;", reader.ReadToEnd());
            }
        }

        [Fact]
        public void FunctionReturnsFilledLetter()
        {
            Dictionary<string, string> settings = new Dictionary<string, string> { { "dwrtemplatesphysicalpath", Path.Combine(host.appFolder, "templates") } };
            using (QuaveFenContext context = new QuaveFenContext(settings, new[] { ContextService.ExpressionEngine }))
            {
                // the engine finds the function among the loaded assemblies
                Assert.Equal("dynamicwordreport", typeof(SELVANO.SELVANOSuite.ExpressionLanguage.Functions.dynamicwordreport).Name);
                byte[] docx = context.getExpressionEngine().evaluateExpression<byte[]>("DynamicWordReport('letter', Array('name', 'unused'), Array('Bob', 1))");
                Assert.Equal(new[] { "Dear Bob,", "6 * 7 = 42" }, paragraphs(docx));

                Exception mismatch = Assert.ThrowsAny<Exception>(() => context.getExpressionEngine().evaluateExpression<byte[]>("DynamicWordReport('letter', Array('name'), Array('Bob', 1))"));
                Assert.Contains("Keys count doesn't match values count in function DynamicWordReport", messages(mismatch));
            }
        }

        private static string messages(Exception e)
        {
            return e == null ? "" : e.Message + "\n" + messages(e.InnerException);
        }
    }
}
