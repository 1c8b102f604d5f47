namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    using SELVANO.SELVANOSuite.ETLTaskWorkbench;
    using SELVANO.SELVANOSuite.WebServicesExtensions;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Expression function that runs a task file, taking its text and an optional log file
    /// location.
    /// </summary>
    public class executetasks : ExpressionFunctionBase
    {
        /// <summary>
        /// The last two numbers give the minimum and maximum argument count: 1 and 2.
        /// </summary>
        public executetasks(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, 2)
        {
        }

        public override object evaluate()
        {
            string configurationFileContents = getMandatoryParameter<string>(0, false, false);
            string defaultLogFileLocation = getOptionalParameter<string>(1, "", true, true);
            // A null log location is turned into an empty string so the engine always gets a string.
            if (defaultLogFileLocation == null)
            {
                defaultLogFileLocation = "";
            }

            TaskEngine taskEngine = new TaskEngine(configurationFileContents, defaultLogFileLocation, context);
            try
            {
                taskEngine.readConfiguration();
            }
            catch (Exception exception)
            {
                throw new Exception("Error occurred in reading task engine configuration in ExecuteTasks", exception);
            }

            try
            {
                taskEngine.executeTasks();
            }
            catch (Exception exception)
            {
                throw new Exception("Error occurred in executing tasks in ExecuteTasks", exception);
            }

            // Returns an empty string on success; any failure is raised as an exception, not
            // returned as a value.
            return "";
        }
    }
}
