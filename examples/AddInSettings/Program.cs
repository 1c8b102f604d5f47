// Example host of the add-ins' settings: builds the container as the Word or Excel add-in does
// (CoreWindowsModule, the add-in's module and the shared settings store) and prints the template
// and log4net configuration paths that the settings resolve through their interfaces. With setting=value it first
// changes that user setting and saves the store, as the add-in's settings dialogs do.
using System;
using System.ComponentModel;
using Autofac;
using QualeVex.AppData.Common.Service;
using QualeVex.AppData.ExcelAddIn;
using QualeVex.AppData.WordAddIn;
using QualeVex.Core.Service;
using QualeVex.Core.Windows;

internal static class Program
{
    private static int Main(string[] args)
    {
        var settings = QualeVex.AppData.Common.Properties.Settings.Default;
        string addIn = args.Length == 1 || args.Length == 2 ? args[0].ToLowerInvariant() : null;
        string[] change = args.Length == 2 ? args[1].Split(new[] { '=' }, 2) : null;
        if ((addIn != "word" && addIn != "excel") || (change != null && (change.Length != 2 || settings.Properties[change[0]] == null)))
        {
            Console.Error.WriteLine("usage: AddInSettings word|excel [setting=value]");
            return 2;
        }

        var builder = new ContainerBuilder();
        builder.RegisterModule<CoreWindowsModule>();
        if (addIn == "word")
            builder.RegisterModule<AppDataWordAddInModule>();
        else
            builder.RegisterModule<AppDataExcelAddInModule>();
        // The host registers the shared settings store, which the dialogs take as ICommonSettings.
        builder.RegisterInstance(settings).AsImplementedInterfaces();

        using (var container = builder.Build())
        {
            if (change != null)
            {
                settings[change[0]] = TypeDescriptor.GetConverter(settings.Properties[change[0]].PropertyType).ConvertFromInvariantString(change[1]);
                container.Resolve<ICommonSettings>().Save();
            }
            var templates = container.Resolve<ICustomTemplateLocator>();
            Console.WriteLine($"QualeVex templates:       {templates.QualeVexTemplatesDirectory}");
            Console.WriteLine($"XSLT stylesheets:         {templates.XsltStylesheetsDirectory}");
            if (addIn == "word")
            {
                var word = container.Resolve<IWordTemplateLocator>();
                Console.WriteLine($"Narrative template:       {word.NarrativeTemplatePath}");
                Console.WriteLine($"Tabular template:         {word.TabularTemplatePath}");
                Console.WriteLine($"Report card template:     {word.ReportCardTemplatePath}");
            }
            else
            {
                var excel = container.Resolve<IExcelTemplateLocator>();
                Console.WriteLine($"Excel template:           {excel.ExcelTemplatePath}");
                Console.WriteLine($"Negotiation tracker:      {excel.NegotiationTrackerTemplatePath}");
            }
            Console.WriteLine($"log4net configuration:    {container.Resolve<ILog4NetConfigLocator>().Log4NetConfigPath}");
        }
        return 0;
    }
}
