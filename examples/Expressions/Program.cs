// Example host of part 019: builds a QuaveFenContext from its App.config appSettings with every context service they
// allow, then evaluates expressions one per line (from the command line, or a file given with -f), binding
// `name = expression` as the QuaveFen handlers do, and prints each result.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SELVANO.SELVANOSuite.ETLTaskWorkbench;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length == 0 || (args[0] == "-f" && args.Length != 2))
        {
            Console.Error.WriteLine("usage: Expressions <expression>... | Expressions -f <file, one expression a line>");
            return 2;
        }
        string[] rows = args[0] == "-f" ? File.ReadAllLines(args[1]) : args;

        var settings = ConfigurationManager.AppSettings.AllKeys.ToDictionary(key => key, key => ConfigurationManager.AppSettings[key]);
        // The host starts phantomjs from its install folder, given relative to the folder it starts in.
        if (settings.ContainsKey("installpath")) settings["installpath"] = Path.GetFullPath(settings["installpath"]);
        var services = ((ContextService[])Enum.GetValues(typeof(ContextService)))
            .Where(s => s != ContextService.WebServices || !string.IsNullOrEmpty(ConfigurationManager.AppSettings["qprwebserviceaddress"])).ToArray();
        var variables = new Dictionary<string, object>();
        int line = 0;
        try
        {
            using (var context = new QuaveFenContext(settings, services))
            {
                // ExecuteTasks lives in the task workbench, which the host hands to the engine.
                context.getExpressionEngine().addAssembly(typeof(TaskEngine).Assembly);
                for (line = 1; line <= rows.Length; line++)
                {
                    Match binding = Regex.Match(rows[line - 1], @"^\s*(\w+)\s*=(?!=)(.*)$");
                    string name = binding.Success ? binding.Groups[1].Value : null;
                    string expression = (binding.Success ? binding.Groups[2].Value : rows[line - 1]).Trim();
                    if (expression.Length == 0) continue;
                    object result = context.getExpressionEngine().evaluateExpression<object>(expression, variables);
                    if (name != null) variables[name] = result;
                    Console.Write(name == null ? "" : name + " = ");
                    print(result, Path.Combine(Path.GetTempPath(), (name ?? "expression" + line) + ".bin"));
                }
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(line == 0 ? "Context could not be built" : "Error occurred in the " + line + ". expression");
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                Console.Error.WriteLine(e is ContextException c ? e.Message + " (" + c.contextType + ": " + c.contextName + ")" : e.Message);
            }
            return 1;
        }
    }

    private static void print(object result, string bytesPath)
    {
        if (result is DataSet dataSet)
        {
            Console.WriteLine(string.Join("\t", dataSet.getColumns()));
            for (int r = 0; r < dataSet.rowsCount(); r++)
                Console.WriteLine(string.Join("\t", dataSet.getRow(r).getData().Select(cell => cell.presentObjectAsString())));
        }
        else if (result is DataArray array)
        {
            Console.WriteLine(array.count() + " items");
            foreach (object item in array.getData()) Console.WriteLine("  " + item.presentObjectAsString());
        }
        else if (result is DataFile file)
        {
            File.WriteAllBytes(bytesPath, file.getData());
            Console.WriteLine(file.size() + " bytes written to " + bytesPath);
        }
        else
        {
            Console.WriteLine(result.presentObjectAsString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
