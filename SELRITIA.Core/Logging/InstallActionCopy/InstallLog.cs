/*
 * Writes timestamped install messages to a log file in a SELRITIA folder under the current user's
 * temp path. Info, Warn and Error add a level prefix and pass the text to the private Log method.
 * Error then throws an InstallException to stop the install. If an append fails, the failure goes
 * once to the Windows event log, and logging stays off for the rest of the process because the
 * flag is static.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Intel.SELRITIA.Logging
{
    public static class InstallLog
    {
        /// <summary>
        /// Cleared after the first failed append. Being static, it stays false for the rest of the
        /// process, so later messages are dropped silently.
        /// </summary>
        private static bool m_LoggingEnabled;
        private static string m_TemporaryFilesPath;
        private static string m_SelritiaTemporaryFilePath;
        private static string m_ApplicationName;
        private static string m_LogPath;

        static InstallLog()
        {
            m_LoggingEnabled = true;
            m_TemporaryFilesPath = "";
            m_SelritiaTemporaryFilePath = "";
            m_ApplicationName = "Intel(R) Desktop Control Center";
            m_LogPath = "";

            // The log lives in an SELRITIA folder under the current user's temp path, created here so
            // the first append does not fail on a missing directory.
            m_TemporaryFilesPath = Path.GetTempPath();
            m_SelritiaTemporaryFilePath = Path.Combine(m_TemporaryFilesPath, "SELRITIA");
            m_LogPath = Path.Combine(m_SelritiaTemporaryFilePath, "install.log");

            if (!Directory.Exists(m_SelritiaTemporaryFilePath))
            {
                Directory.CreateDirectory(m_SelritiaTemporaryFilePath);
            }
        }

        /// <summary>
        /// Logs and then throws, so a call to Error never returns normally. The thrown message is
        /// the caller's text with a support pointer appended, while the file gets the plain text.
        /// </summary>
        public static void Error(string message)
        {
            Log("ERROR: " + message);
            throw new System.Configuration.Install.InstallException(message + " Go to http://www.vendor.example/design/motherbd/software/dcc/ for technical support.");
        }

        public static void Warn(string message)
        {
            Log("WARN: " + message);
        }

        public static void Info(string message)
        {
            Log("INFO: " + message);
        }

        private static void Log(string message)
        {
            if (m_LoggingEnabled && !string.IsNullOrEmpty(m_LogPath))
            {
                try
                {
                    // Each line is the local time in the current culture's default format, a
                    // space, then the prefixed message, for example a timestamp followed by 'INFO:
                    // End Install'.
                    File.AppendAllText(m_LogPath, DateTime.Now.ToString() + " " + message + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry(m_ApplicationName, "Installation log failed to initialize. Disabling logging for the remainder of the installation. " + ex.Message, EventLogEntryType.Error);
                    m_LoggingEnabled = false;
                }
            }
        }
    }
}
