using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace Intel.Utilities
{
    /// <summary>
    /// Writes an entry to the event log (under the application name as source) and appends it to
    /// a log file. A null application name skips the event log; a null file name skips the file.
    /// </summary>
    public static class ExceptionHandling
    {
        private static readonly object m_FileLock = new object();

        /// <summary>
        /// The log file the short overloads write to; null writes no file.
        /// </summary>
        public static string DefaultFileName { get; set; }

        /// <summary>
        /// The event source the short overloads write under; null writes no event log entry.
        /// </summary>
        public static string DefaultAppName { get; set; }

        public static void Log(EventLogEntryType type, string message)
        {
            Log(type, message, (Exception)null, DefaultAppName, DefaultFileName);
        }

        public static void Log(EventLogEntryType type, string message, Exception exception)
        {
            Log(type, message, exception, DefaultAppName, DefaultFileName);
        }

        public static void Log(EventLogEntryType type, string message, Exception exception, string appName, string fileName)
        {
            List<Exception> exceptions = new List<Exception>();
            if (exception != null)
            {
                exceptions.Add(exception);
            }
            Log(type, message, exceptions, appName, fileName);
        }

        /// <summary>
        /// Generic so that a bare null exception argument binds to the single-exception overload.
        /// </summary>
        public static void Log<TException>(EventLogEntryType type, string message, List<TException> exceptions, string appName, string fileName)
            where TException : Exception
        {
            StringBuilder text = new StringBuilder(message);
            if (exceptions != null)
            {
                foreach (TException ex in exceptions)
                {
                    text.AppendLine();
                    text.Append(ex);
                }
            }

            if (appName != null)
            {
                try
                {
                    EventLog.WriteEntry(appName, text.ToString(), type);
                }
                catch (Exception)
                {
                    // No event log on this host (or no right to create the source): the file
                    // entry below still records the message.
                }
            }

            if (fileName != null)
            {
                lock (m_FileLock)
                {
                    File.AppendAllText(fileName, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}",
                        DateTime.Now, type, text, Environment.NewLine));
                }
            }
        }
    }
}
