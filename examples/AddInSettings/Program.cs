// Example host of the add-ins' settings: builds the container as the Word or Excel add-in does
// (CoreWindowsModule, the add-in's module and the shared settings store) and prints the template
// and log4net configuration paths that the settings resolve through their interfaces.
using System;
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
        string addIn = args.Length == 1 ? args[0].ToLowerInvariant() : null;
        if (addIn != "word" && addIn != "excel")
        {
            Console.Error.WriteLine("usage: AddInSettings word|excel");
            return 2;
        }

        var builder = new ContainerBuilder();
        builder.RegisterModule<CoreWindowsModule>();
        if (addIn == "word")
            builder.RegisterModule<AppDataWordAddInModule>();
        else
            builder.RegisterModule<AppDataExcelAddInModule>();
        // The host registers the shared settings store, which the dialogs take as ICommonSettings.
        builder.RegisterInstance(QualeVex.AppData.Common.Properties.Settings.Default).AsImplementedInterfaces();

        using (var container = builder.Build())
        {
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
