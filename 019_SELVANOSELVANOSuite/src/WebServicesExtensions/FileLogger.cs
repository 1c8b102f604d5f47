using System;
using System.ServiceModel;
using System.IO;
using System.IO.Compression;
using SELVANO.Common;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// Log is a class where logging is directed when using debugging in log functions
    /// </summary>
    public class FileLogger : ILogger
    {
        /// <summary>
        /// Null when no path was given; every write is then skipped, so the logger silently
        /// discards all lines.
        /// </summary>
        private StreamWriter logWriter = null;
        private LogLevel logLevel;
        public static string LOG_DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffzzz";

        /// <summary>
        /// Creates a logger object writing to the given file path
        /// </summary>
        public FileLogger(string path, string logLevel)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                if (!File.Exists(path))
                {
                    // Creates an empty file and releases its handle at once, so the following
                    // append-open can take the file.
                    File.Create(path).Dispose();
                }

                logWriter = File.AppendText(path);
                // Each line reaches the file as soon as it is written, so nothing is lost if
                // Dispose is never called.
                logWriter.AutoFlush = true;
            }

            // Any value other than "verbose" or "information" falls back to Error. A null level
            // throws here.
            switch (logLevel.ToLower())
            {
                case "verbose": this.logLevel = LogLevel.Verbose; break;
                case "information": this.logLevel = LogLevel.Information; break;
                default: this.logLevel = LogLevel.Error; break;

            }
        }

        /// <summary>
        /// Writes a log line.
        /// </summary>
        /// <param name="logLine">Log line to write.</param>
        /// <param name="logLevel">Log level of the line</param>
        public void writeLog(string logLine, LogLevel logLevel)
        {
            if (logWriter != null)
            {
                // Lines of Error level and above (any level other than Information and Verbose)
                // are kept at Error; Verbose keeps every line.
                if (this.logLevel == LogLevel.Verbose ||
                    (this.logLevel == LogLevel.Information && logLevel != LogLevel.Verbose) ||
                    (this.logLevel == LogLevel.Error && (logLevel != LogLevel.Information && logLevel != LogLevel.Verbose)))
                {
                    DateTime now = DateTime.Now;
                    // Example line: "2024-01-31T13:05:09.123+02:00", a tab, the level name, a tab,
                    // then the text, in local time.
                    logWriter.WriteLine(now.ToString(LOG_DATE_FORMAT) + "\t" + logLevel.ToString() + "\t" + logLine);
                }
            }
        }

        /// <summary>
        /// Get log lines.
        /// </summary>
        /// <int>Log timestamp is given in the beginning of log lines using this date format, null for no timestamp</int>
        /// <returns>Log lines</returns>
        public string[] getLog(string dateFormat)
        {
            // This logger keeps nothing in memory, so reading the log back always fails.
            throw new Exception("Log for file logger cannot be fetched");
        }

        /// <summary>
        /// Closes log file.
        /// </summary>
        public void Dispose()
        {
            if (logWriter != null)
            {
                logWriter.Flush();
                // Close also flushes, so the explicit Flush before it only repeats that step.
                logWriter.Close();
                logWriter.Dispose();
                logWriter = null;
            }
        }
    }
}
