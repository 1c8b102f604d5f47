/*
 * Runs a configured batch of tasks. The constructor only stores the raw XML text, a default log
 * path and the shared context. readConfiguration must be called before executeTasks, because it
 * builds the configuration object that executeTasks reads. readConfiguration also adds a logfile
 * setting when the XML gives none. executeTasks then installs the file logger, loads extra
 * assemblies into the expression engine and evaluates the common parameters. After that it walks
 * the root's child elements in order, turns each element name into a task class by reflection,
 * constructs it and calls processTask, and the first failure aborts the whole run.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Schema;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    /**
    * Task engine framework
    */
    public class TaskEngine
    {
        public static String LOG_FILE_DEFAULT_NAME = "TaskExecutionLog.txt";

        private string configurationFileContents;
        private string defaultLogFileLocation;
        private IContextManager context;
        private TaskEngineConfiguration configuration;

        public TaskEngine(String configurationFileContents, String defaultLogFileLocation, IContextManager context) 
        {
            this.configurationFileContents = configurationFileContents;
            this.defaultLogFileLocation = defaultLogFileLocation;
            this.context = context;
        }

        /**
         * Parse configuration file contents
         */
        public void readConfiguration()
        {
            this.configuration = new TaskEngineConfiguration(configurationFileContents);
            // The default applies only when the root element has no logfile attribute and a
            // default location was given; an explicit logfile attribute always wins.
            if (!configuration.getSettings().ContainsKey("logfile") && !String.IsNullOrEmpty(defaultLogFileLocation))
            {
                //User did not define logfile, and default location is defined
                string filename = defaultLogFileLocation.Replace("\\", "/");
                // Backslashes were turned into slashes, so both separators count here. For example
                // C:\runs\job.xml becomes C:/runs/TaskExecutionLog.txt, while job.xml with no
                // separator gives the bare relative name TaskExecutionLog.txt.
                if (filename.IndexOf("/") == -1)
                {
                    filename = LOG_FILE_DEFAULT_NAME;
                }
                else
                {
                    filename = filename.Substring(0, filename.LastIndexOf("/")) + "/" + LOG_FILE_DEFAULT_NAME;
                }
                configuration.setSetting("logfile", filename);
            }
        }

        /**
        * Run tasks
        */
        public void executeTasks()
        {
            try
            {
                //Log file of the run
                if (!String.IsNullOrEmpty(configuration.getOptionalSetting("logfile")))
                {
                    // The log level comes from the application settings, defaulting to
                    // "information".
                    context.setLogger(new FileLogger(configuration.getOptionalSetting("logfile"), context.getOptionalApplicationSetting("loglevel", "information")));
                }

                //External .net assembly
                if (!String.IsNullOrEmpty(configuration.getOptionalSetting("dotnetassemblies")))
                {
                    // Entries are split on commas only and are not trimmed, so an empty entry such
                    // as the middle of "a.dll,,b.dll" reaches LoadFrom and fails the run.
                    foreach (string assembly in configuration.getOptionalSetting("dotnetassemblies").Split(new string[] { "," }, StringSplitOptions.None))
                    {
                        try
                        {
                            //Load assembly
                            Assembly extraAssembly = Assembly.LoadFrom(assembly);

                            // This happens before readCommonParameters, so common parameter
                            // expressions can already use types from these assemblies.
                            context.getExpressionEngine().addAssembly(extraAssembly);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(".Net assembly \"" + assembly + "\" loading failed", e);
                        }
                    }
                }

                //Read shared parameters
                configuration.readCommonParameters(context);

                //Execute tasks one-by-one
                int taskCounter = 1;
                foreach (XElement task in configuration)
                {
                    string taskName = task.Name.LocalName;
                    // The commonparameters element is skipped before taskCounter++, so it is not
                    // counted; disabled tasks are counted.
                    if (taskName == "commonparameters")
                    {
                        continue;
                    }
                    // Only the exact text "true" disables a task.
                    if (task.Attribute("disabled") != null && task.Attribute("disabled").Value == "true")
                    {
                        context.getLogger().writeLog("Task " + taskName + " is disabled (task " + taskCounter + ")", LogLevel.Information);
                    }
                    else
                    {
                        /**
                         * Identify implementation class for the task
                         */
                        Type taskClass = Type.GetType("SELVANO.SELVANOSuite.ETLTaskWorkbench.Tasks." + taskName + "task");
                        // Type.GetType with a non-assembly-qualified name searches only the
                        // calling assembly and mscorlib, and the match is case-sensitive. For
                        // example, <exportfiles> resolves to Tasks.exportfilestask.
                        if (taskClass == null)
                        {
                            throw new Exception("Task \"" + taskName + "\" implementation was not found.");
                        }
                        // The order must match the (XElement, IContextManager, Dictionary)
                        // constructor, since CreateInstance picks the constructor by argument
                        // types.
                        object[] parameters = { task, context, configuration.getCommonParameters() };

                        context.getLogger().writeLog("Starting task " + taskName + " (task " + taskCounter + ")", LogLevel.Information);
                        // The constructor itself evaluates header properties, so errors from
                        // construction and from processTask are both wrapped with the task name
                        // and counter.
                        try
                        {
                            //Create the task class and run it
                            TaskEngineTaskBase taskObject = (TaskEngineTaskBase)Activator.CreateInstance(taskClass, parameters);
                            taskObject.processTask();
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error occurred when processing task \"" + taskName + "\" (task " + taskCounter + ")", e);
                        }
                        context.getLogger().writeLog("Task " + taskName + " completed", LogLevel.Information);
                    }
                    taskCounter++;
                }
            } catch (Exception ex)
            {
                // Every failure, including assembly loading and task errors, is wrapped once more
                // here, and the inner exception chain keeps the details.
                throw new Exception("Task execution ended with errors", ex);
            }
        }
    }
}
