using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.Tests
{
    /// <summary>
    /// The functions and clients that start outside programs, run against their stand-ins: phantomjs (stubs/phantomjs,
    /// copied with the library's script into an install folder), cscript (stubs/cscript, put on PATH) and the Metrics
    /// and Modelling desktop clients (stubs/SCClient, stubs/proguide).
    /// </summary>
    public class OutsideProgramTests
    {
        private static QuaveFenContext newContext(Dictionary<string, string> settings, params ContextService[] services)
        {
            settings["loglevel"] = "verbose";
            return new QuaveFenContext(settings, services);
        }

        private static string newFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "selvano-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void WebpageAsImageAnswersWithAnImageOfTheSizeAsked()
        {
            string installPath = newFolder();
            Directory.CreateDirectory(Path.Combine(installPath, "bin"));
            foreach (string file in new[] { "phantomjs.exe", "WebpageasimageFunctionScript.js" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(installPath, "bin", file));
            }
            using (QuaveFenContext context = newContext(new Dictionary<string, string> { { "installpath", installPath } }, ContextService.ExpressionEngine, ContextService.WebpageScreenshotService))
            {
                foreach (int width in new[] { 40, 64 })
                {
                    DataFile file = context.getExpressionEngine().evaluateExpression<DataFile>("WebpageAsImage('http://127.0.0.1/report', " + width + ", 30, 1.5)");
                    using (Image image = Image.FromStream(new MemoryStream(file.getData())))
                    {
                        Assert.Equal(new Size(width * 3 / 2, 45), image.Size);
                    }
                }
            }
            Directory.Delete(installPath, true);
        }

        [Fact]
        public void ExecuteVbScriptReturnsItsOutputAndFailsOnItsErrors()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "EnterpriseApplications.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string cscriptFolder = Path.Combine(root, "stubs", "cscript");
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(cscriptFolder))
            {
                Environment.SetEnvironmentVariable("PATH", cscriptFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            }
            string folder = newFolder();
            File.WriteAllText(Path.Combine(folder, "hello.vbs"), "WScript.Echo \"Hello\"\r\nWScript.Echo WScript.Arguments(0)\r\n");
            File.WriteAllText(Path.Combine(folder, "fail.vbs"), "WScript.StdErr.WriteLine \"no input\"\r\nWScript.Quit 3\r\n");
            Dictionary<string, object> variables = new Dictionary<string, object> { { "folder", folder } };
            using (QuaveFenContext context = newContext(new Dictionary<string, string>(), ContextService.ExpressionEngine))
            {
                Assert.Equal("Hello\nworld\n", context.getExpressionEngine().evaluateExpression<string>("ExecuteVBScript('hello.vbs world', [folder])", variables));
                Exception e = Assert.ThrowsAny<Exception>(() => context.getExpressionEngine().evaluateExpression<string>("ExecuteVBScript('fail.vbs', [folder], 5000)", variables));
                Assert.Contains("return code: 3, Output stream: [empty], Error stream: no input", e.InnerException.InnerException.Message);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WebpageAsImageZoomsUnderACommaDecimalCulture()
        {
            string installPath = newFolder();
            Directory.CreateDirectory(Path.Combine(installPath, "bin"));
            foreach (string file in new[] { "phantomjs.exe", "WebpageasimageFunctionScript.js" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(installPath, "bin", file));
            }
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                using (QuaveFenContext context = newContext(new Dictionary<string, string> { { "installpath", installPath } }, ContextService.ExpressionEngine, ContextService.WebpageScreenshotService))
                {
                    DataFile file = context.getExpressionEngine().evaluateExpression<DataFile>("WebpageAsImage('http://127.0.0.1/report', 40, 30, 1.5)");
                    using (Image image = Image.FromStream(new MemoryStream(file.getData())))
                    {
                        Assert.Equal(new Size(60, 45), image.Size);
                    }
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Directory.Delete(installPath, true);
        }

        [Fact]
        public void ExecuteVbScriptReturnsOutputLongerThanThePipeBuffer()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "EnterpriseApplications.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string cscriptFolder = Path.Combine(root, "stubs", "cscript");
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(cscriptFolder))
            {
                Environment.SetEnvironmentVariable("PATH", cscriptFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            }
            string folder = newFolder();
            File.WriteAllText(Path.Combine(folder, "long.vbs"), "WScript.Echo \"" + new string('x', 100000) + "\"\r\n");
            using (QuaveFenContext context = newContext(new Dictionary<string, string>(), ContextService.ExpressionEngine))
            {
                string output = context.getExpressionEngine().evaluateExpression<string>("ExecuteVBScript('long.vbs', [folder], 20000)", new Dictionary<string, object> { { "folder", folder } });
                Assert.Equal(100001, output.Length);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ModellingClientKeepsChangesSavedOnSaveAndOnSwitchingModels()
        {
            Dictionary<string, string> settings = new Dictionary<string, string> { { "username", "etl" } };
            int processId, otherId, instanceElementId;
            using (QuaveFenContext context = newContext(settings, ContextService.ModelingClient, ContextService.Logger))
            {
                IModellingClient client = context.getModellingClient();
                processId = client.createElement(701, "Process", "Order handling", "");
                client.setProperty(701, processId, "Description", "From order to invoice");
                instanceElementId = client.createElement(0, "Resource", "Clerk", "");
                Assert.Equal("1", client.createInstance(0, instanceElementId, ""));
                // switching to another model saves the first one
                otherId = client.createElement(702, "Process", "Unsaved", "");
            }
            using (QuaveFenContext context = newContext(settings, ContextService.ModelingClient, ContextService.Logger))
            {
                IModellingClient client = context.getModellingClient();
                Assert.Equal("From order to invoice", client.getProperty(701, processId, "Description"));
                Assert.Equal("Order handling", client.getProperty(701, processId, "Name"));
                client.deleteElement(701, processId, "");
                client.saveModel();
                Exception e = Assert.ThrowsAny<Exception>(() => client.getProperty(702, otherId, "Name"));
                Assert.Contains("returned an error code 1. Error occurred when getting property", e.Message);
            }
            using (QuaveFenContext context = newContext(settings, ContextService.ModelingClient, ContextService.Logger))
            {
                Exception e = Assert.ThrowsAny<Exception>(() => context.getModellingClient().getProperty(701, processId, "Name"));
                Assert.Contains("getting property", e.Message);
                Assert.Contains("Opening server model (0)", context.getLogger().getLog(null));
            }
        }

        [Fact]
        public void MetricsClientOpensTheModelOnceAndSignsIn()
        {
            using (QuaveFenContext context = newContext(new Dictionary<string, string> { { "username", "etl" } }, ContextService.MetricsClient, ContextService.Logger))
            {
                IMetricsClient client = context.getMetricsClient();
                Assert.Equal(0, client.getModelIdByName("Scorecards"));
                client.applyInheritanceProperties(5, 12, "APPLY_TO_ATTACHEDSCORECARDS", 1);
                client.refreshDrillDown(0, 0);
                client.recalculate(5, 0, null);
                Assert.Equal(new[] {
                    "Connecting to server (0)", "Authenticating to server (0)", "Getting models (0)", "Opening model by id (0)",
                    "ApplyInheritanceProperties (scorecardId=\"12\", applyParameter=\"APPLY_TO_ATTACHEDSCORECARDS\", applyWholeChain=\"1\") (0)",
                    "RefreshDrillDown (targetObjectId=\"0\") (0)", "Recalculate (periodId=\"0\", date=\"\") (0)" }, context.getLogger().getLog(null));
            }
            using (QuaveFenContext context = newContext(new Dictionary<string, string>(), ContextService.MetricsClient, ContextService.Logger))
            {
                Exception e = Assert.ThrowsAny<Exception>(() => context.getMetricsClient().refreshDrillDown(5, 0));
                Assert.Contains("Error occurred when authenticating to server", e.Message);
            }
        }
    }
}
