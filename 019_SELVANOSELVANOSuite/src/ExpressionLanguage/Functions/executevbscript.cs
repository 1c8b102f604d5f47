/*
 * Runs cscript as a hidden child process with the given argument string and working directory,
 * waits up to an optional limit in milliseconds, and returns its standard output. A non-zero exit
 * code or any text on standard error becomes an exception that carries both streams.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class executevbscript : ExpressionFunctionBase
    {

        public executevbscript(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 2, 3)
        {

        }

        public override Object evaluate()
        {
            string args = getMandatoryParameter<string>(0, false, false);
            string workingDir = getMandatoryParameter<string>(1, false, false);
            int waitingTime = getOptionalParameter<int>(2, Int32.MaxValue, false, true);

            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            // Always run cscript
            psi.FileName = "cscript";
            // The arguments hold the vb script with its path followed by the script's own arguments
            psi.Arguments = args;
            // UseShellExecute has to be false for the stream redirections set below to be allowed.
            psi.UseShellExecute = false;
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

            psi.UseShellExecute = false;
            psi.ErrorDialog = false;

            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardError = true;

            psi.WorkingDirectory = workingDir;

            System.Diagnostics.Process script = System.Diagnostics.Process.Start(psi);
            // Both streams are read asynchronously before waiting, so a child that fills an output
            // pipe cannot stall while this thread waits for it to exit.
            var outputTask = script.StandardOutput.ReadToEndAsync();
            var errorTask = script.StandardError.ReadToEndAsync();
            // Int32.MaxValue, the default, means wait with no limit. Any other value is a timeout
            // in milliseconds, after which a script that is still running is killed.
            if (waitingTime == Int32.MaxValue)
                script.WaitForExit();
            else
                script.WaitForExit(waitingTime);
            if(!script.HasExited)
                script.Kill();


            int rc = script.ExitCode;

            string output = outputTask.Result;
            // Empty output is replaced by the marker [empty], which is then what a successful run
            // with no output returns.
            if (String.IsNullOrEmpty(output))
                output = "[empty]";
            string error = errorTask.Result;
            script.Close();

            if (rc != 0 || !String.IsNullOrEmpty(error))
            {
                if (String.IsNullOrEmpty(error))
                    error = "[empty]";
                throw  new Exception("Running VBScript failed with following information: return code: " + rc + ", Output stream: " + output + ", Error stream: " + error);
            }

            return output;

        }
    }
}
