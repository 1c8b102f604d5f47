using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.ETLTaskWorkbench;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.Tests
{
    /// <summary>
    /// Task files run by the expression function ExecuteTasks, evaluated by a QuaveFenContext as an expression host
    /// builds it: the task file's text and a log location are handed in as the expression's variables.
    /// </summary>
    public class TaskFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "etltasks-" + Guid.NewGuid().ToString("N"));

        public TaskFileTests()
        {
            Directory.CreateDirectory(folder);
            // The host application loads the workbench assembly; here it is loaded by naming one of its types.
            Assert.NotNull(typeof(TaskEngine).Assembly);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        internal static string taskFile(string body, string rootAttributes = "")
        {
            return "<taskconfiguration xmlns=\"http://www.selvano.com/SELVANOSuite/ETLTaskWorkbench\" " + rootAttributes + ">" + body + "</taskconfiguration>";
        }

        internal static object executeTasks(IContextManager context, string taskFile, string log = "")
        {
            Dictionary<string, object> variables = new Dictionary<string, object> { { "tasks", taskFile }, { "log", log } };
            return context.getExpressionEngine().evaluateExpression<object>("ExecuteTasks([tasks], [log])", variables);
        }

        private static QuaveFenContext newContext()
        {
            return new QuaveFenContext(new Dictionary<string, string> { { "loglevel", "information" } }, new[] { ContextService.ExpressionEngine });
        }

        [Fact]
        public void ExportFilesWritesEachRowsDataToItsPath()
        {
            File.WriteAllText(Path.Combine(folder, "a.txt"), "first file");
            File.WriteAllBytes(Path.Combine(folder, "b.bin"), new byte[] { 0, 1, 2, 255 });
            string tasks = taskFile(
                "<commonparameters>" +
                "  <parameter name='folder' value='" + folder + "' />" +
                "  <parameter name='files' expression=\"AddDatasetRow(AddDatasetRow(CreateDataset(Array('content', 'target')), " +
                "HttpFileData('file://' + [folder] + '/a.txt'), [folder] + '/out-a.txt'), " +
                "HttpFileData('file://' + [folder] + '/b.bin'), [folder] + '/out-b.bin')\" />" +
                "</commonparameters>" +
                // A disabled task is skipped: run, it would fail on its missing properties.
                "<exportfiles disabled='true' />" +
                "<exportfiles>" +
                "  <headerproperty name='sourcedataset' expression='[files]' />" +
                "  <headerproperty name='binarydatacolumn' value='content' />" +
                "  <headerproperty name='filepathcolumn' value='target' />" +
                "</exportfiles>");
            using (QuaveFenContext context = newContext())
            {
                // the run's lines go to TaskExecutionLog.txt beside the log location
                Assert.Equal("", executeTasks(context, tasks, folder + "/run.txt"));
            }
            string log = File.ReadAllText(Path.Combine(folder, "TaskExecutionLog.txt"));
            Assert.Contains("\tInformation\tTask exportfiles is disabled (task 1)", log);
            Assert.Contains("Task exportfiles completed", log);
            Assert.Equal("first file", File.ReadAllText(Path.Combine(folder, "out-a.txt")));
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(folder, "out-b.bin")));
        }

        [Fact]
        public void ExportFilesStopsAtDataThatIsNoByteArray()
        {
            string tasks = taskFile(
                "<exportfiles>" +
                "  <headerproperty name='sourcedataset' expression=\"AddDatasetRow(CreateDataset(Array('content', 'target')), 'text', '" + folder + "/out.txt')\" />" +
                "  <headerproperty name='binarydatacolumn' value='content' />" +
                "  <headerproperty name='filepathcolumn' value='target' />" +
                "</exportfiles>");
            using (QuaveFenContext context = newContext())
            {
                Exception e = Assert.ThrowsAny<Exception>(() => executeTasks(context, tasks));
                Assert.Contains("File data must be byte array in row 1", innermost(e).Message);
            }
            Assert.False(File.Exists(Path.Combine(folder, "out.txt")));
        }

        [Fact]
        public void TaskFileThatFailsValidationRunsNoTask()
        {
            // An unknown task and a parameter without a name: both are reported, and nothing runs.
            string tasks = taskFile(
                "<commonparameters><parameter value='1' /></commonparameters>" +
                "<copyfiles />");
            using (QuaveFenContext context = newContext())
            {
                Exception e = Assert.ThrowsAny<Exception>(() => executeTasks(context, tasks));
                string message = innermost(e).Message;
                Assert.StartsWith("Configuration file is not valid", message);
                Assert.Contains("'name'", message);
                Assert.Contains("copyfiles", message);
                Assert.DoesNotContain(context.getLogger().getLog("HH:mm"), line => line.Contains("Starting task"));
            }
        }

        internal static Exception innermost(Exception e)
        {
            while (e.InnerException != null) e = e.InnerException;
            return e;
        }
    }
}
