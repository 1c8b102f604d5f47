using System;
using System.Diagnostics;
using System.IO;
using Autofac;
using QualeVex.AppData.Common.Properties;
using QualeVex.AppData.Common.Service;
using QualeVex.Core;
using Xunit;

namespace QualeVex.AppData.Common.Tests
{
    /// <summary>
    /// 002's settings store, registered under its interfaces as an add-in host registers it.
    /// One class, so that no other test changes the shared Settings.Default while these run.
    /// </summary>
    public class CommonSettingsTests
    {
        private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static readonly string Templates = Path.Combine(AppData, "Microsoft", "Templates", "QualeVex");

        private static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Settings.Default).AsImplementedInterfaces();
            return builder.Build();
        }

        [Fact]
        public void TemplateAndSharePointDomainPathsComeFromTheDefaultsBelowAppData()
        {
            using (var container = BuildContainer())
            {
                var custom = container.Resolve<ICustomTemplateLocator>();
                Assert.Equal(Path.Combine(AppData, "Microsoft", "Templates"), custom.MicrosoftTemplatesDirectory);
                Assert.Equal(Path.Combine(Templates, "Scripts"), custom.XsltStylesheetsDirectory);

                var word = container.Resolve<IWordTemplateLocator>();
                Assert.Equal(Path.Combine(Templates, "Narrative 4 Headings Template.dotx"), word.NarrativeTemplatePath);
                Assert.Equal(Path.Combine(Templates, "Tabular Template.dotx"), word.TabularTemplatePath);
                Assert.Equal(Path.Combine(Templates, "ReportCard Template.dotx"), word.ReportCardTemplatePath);

                var excel = container.Resolve<IExcelTemplateLocator>();
                Assert.Equal(Path.Combine(Templates, "Excel Template.xltx"), excel.ExcelTemplatePath);
                Assert.Equal(Path.Combine(Templates, "NegotiationTracker.xlsx"), excel.NegotiationTrackerTemplatePath);

                var common = container.Resolve<ICommonSettings>();
                string domains = Path.Combine(AppData, "QualeVex", "Common", "anna");
                Assert.Equal(Path.Combine(domains, "SharePointDomains.json"), common.GetSharePointDomainsPath("anna"));
                Assert.Equal(Path.Combine(domains, "ContainerSourceSharePointDomains.json"), common.GetContainerSourceSharePointDomainsPath("anna"));
                Assert.Equal(Path.Combine(domains, "ContainerDestSharePointDomains.json"), common.GetContainerDestSharePointDomainsPath("anna"));
                Assert.Null(common.GetSharePointDomainsPath(""));
                Assert.Null(common.GetContainerSourceSharePointDomainsPath(null));
                Assert.Null(common.GetContainerDestSharePointDomainsPath(""));
            }
        }

        [Fact]
        public void EnumSettingsParseTheirDefaultStrings()
        {
            var settings = Settings.Default;
            Assert.Equal(ChangeLogUpdateMode.DoNotOverwrite, settings.ChangeLogUpdateMode);
            Assert.Equal(FolderType.Local, settings.ContainerSourceFolderType);
            Assert.Equal(FolderType.Local, settings.ContainerDestFolderType);
            Assert.Equal(DocumentTrackerColumnTemplateType.WordTemplate, settings.DocumentTrackerColumnTemplateType);
            Assert.Equal(NegotiationTrackerType.ByDocId, settings.NegotiationTrackerType);
        }

        [Fact]
        public void ASavedSettingIsReadAtTheNextStartAndTheOthersKeepTheirValues()
        {
            // The example host, as the add-in starts it, in a new home folder: no settings file of an earlier run is read.
            string home = Path.Combine(Path.GetTempPath(), "addin-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            try
            {
                string tabular = "Tabular template:         " + Path.Combine(home, ".config", "Custom", "Tabular.dotx");
                Assert.Contains(tabular, RunExample(home, "word", "TabularTemplateUri=Custom/Tabular.dotx"));

                string output = RunExample(home, "word");
                Assert.Contains(tabular, output);
                Assert.Contains("Narrative template:       " + Path.Combine(home, ".config", "Microsoft", "Templates", "QualeVex", "Narrative 4 Headings Template.dotx"), output);
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        private static string RunExample(string home, params string[] args)
        {
            string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddInSettings.exe");
            var start = new ProcessStartInfo("mono", "\"" + example + "\" " + string.Join(" ", args)) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            start.EnvironmentVariables.Remove("XDG_DATA_HOME");
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        [Fact]
        public void DocumentTrackerWordTemplatePathKeepsARelativePathBelowAppData()
        {
            var settings = Settings.Default;
            try
            {
                settings.DocumentTrackerWordTemplatePath = "Microsoft/Templates/QualeVex/Tracker.dotx";
                Assert.Equal(Path.Combine(Templates, "Tracker.dotx"), settings.DocumentTrackerWordTemplatePath);
                Assert.Throws<ArgumentNullException>(() => settings.DocumentTrackerWordTemplatePath = null);
                Assert.Throws<ArgumentException>(() => settings.DocumentTrackerWordTemplatePath = "");
            }
            finally
            {
                settings.Reset();
            }
        }
    }
}
