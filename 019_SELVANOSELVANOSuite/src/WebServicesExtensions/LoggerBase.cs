/*
 * Holds a log-level threshold read from the context's optional "loglevel" setting and leaves
 * storing and returning lines to subclasses. MemoryLogger, for one, checks doWriteLine before
 * storing each line.
 */
using System;
using System.ServiceModel;
using System.IO.Compression;
using SELVANO.Common;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Logger is a class where logging is directed
    /// </summary>
    public abstract class LoggerBase : ILogger
    {
        private IContextManager context;
        private LogLevel logLevel;

        public LoggerBase(IContextManager context)
        {
            this.context = context;
            // A missing or empty setting falls back to "error", so by default only error-level
            // lines are kept.
            string conf_LogLevel = this.context.getOptionalApplicationSetting("loglevel");
            if (string.IsNullOrEmpty(conf_LogLevel))
            {
                conf_LogLevel = "error";
            }
            logLevel = getLogLevelEnumByName(conf_LogLevel);
        }

        public abstract void writeLog(string logLine, LogLevel loglevel);

        /// <summary>
        /// Compares a line's level with the threshold: Verbose passes every line, Information drops
        /// only Verbose, and Error drops Information and Verbose. With a None threshold no branch
        /// matches, so every line is dropped.
        /// </summary>
        public bool doWriteLine(LogLevel logLevel)
        {
            if (this.logLevel == LogLevel.Verbose) return true;
            else if (this.logLevel == LogLevel.Information && (logLevel != LogLevel.Verbose)) return true;
            else if (this.logLevel == LogLevel.Error && (logLevel != LogLevel.Information && logLevel != LogLevel.Verbose)) return true;
            else return false;
        }

        /// <summary>
        /// Matching ignores case, and null, empty or unknown names all map to Error; for example,
        /// "Debug" gives Error.
        /// </summary>
        public static LogLevel getLogLevelEnumByName(string logLevel)
        {
            if (string.IsNullOrEmpty(logLevel))
            {
                logLevel = "";
            }
            switch (logLevel.ToLower())
            {
                case "verbose": return LogLevel.Verbose;
                case "information": return LogLevel.Information;
                case "none": return LogLevel.None;
                default: return LogLevel.Error;
            }
        }

        /// <summary>
        /// Get log lines.
        /// </summary>
        /// <int>Log timestamp is given in the beginning of log lines using this date format, null for no timestamp</int>
        /// <returns>Log lines</returns>
        public abstract string[] getLog(string dateFormat);

        public void Dispose()
        {
        }
    }
}
