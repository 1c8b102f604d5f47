using System.Globalization;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO.Compression;
using SELVANO.Common;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Log is a class where logging is directed when using debugging in log functions
    /// </summary>
    public class MemoryLogger : LoggerBase
    {
        /// <summary>
        /// These two lists grow in step, so index i in one always matches index i in the other.
        /// Entries are never removed, so memory grows with every line written.
        /// </summary>
        private List<string> logLines = new List<string>();
        private List<DateTime> timestamps = new List<DateTime>();

        public MemoryLogger(IContextManager context) : base(context)
        {
        }

        public override void writeLog(string logLine, LogLevel logLevel)
        {
            if (doWriteLine(logLevel))
            {
                logLines.Add(logLine);
                // Stored in UTC, so formatting in getLog does not depend on the server's time
                // zone.
                timestamps.Add(DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Get log lines.
        /// </summary>
        /// <int>Log timestamp is given in the beginning of log lines using this date format, null for no timestamp</int>
        /// <returns>Log lines</returns>
        public override string[] getLog(string dateFormat)
        {
            string[] returnValue = new string[logLines.Count];
            for (int i = 0; i < logLines.Count; i++)
            {
                // With a format, a space separates the timestamp from the text. A null or empty
                // format returns only the text, with no timestamp.
                returnValue[i] = (String.IsNullOrEmpty(dateFormat) ? "" : timestamps[i].ToUniversalTime().ToString(dateFormat, CultureInfo.InvariantCulture)+" ") + logLines[i];
            }
            return returnValue;
        }

    }
}
