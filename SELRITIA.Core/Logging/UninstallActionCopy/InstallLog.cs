using System;
using System.Configuration.Install;
using System.IO;
using System.Diagnostics;

namespace Intel.SELRITIA.Logging
{
    /// <summary>
    /// This class represents the Install Logger.  It is used by during the install process
    /// to log verbose messages that may occurs during the process.
    /// </summary>
    public static class InstallLog
    {
        /****************************************
         * Member variables
         * **************************************/
        #region Member Variables
        private static bool m_LoggingEnabled = true;
        /// <summary>
        /// Empty until the static constructor fills them; Log writes nothing while m_LogPath is
        /// empty.
        /// </summary>
        private static String m_TemporaryFilesPath = "";
        private static String m_SelritiaTemporaryFilePath = "";
        /// <summary>
        /// Event log source used when the log file cannot be written.
        /// </summary>
        private static String m_ApplicationName = "Intel(R) Desktop Control Center";
        private static String m_LogPath = "";
        #endregion

        /******************************
         * Constructor
         * ****************************/
        #region Static Constructor
        /// <summary>
        /// Static constructors - sets up the Log path
        /// </summary>
        static InstallLog()
        {
            m_TemporaryFilesPath = Path.GetTempPath();
            m_SelritiaTemporaryFilePath = Path.Combine(m_TemporaryFilesPath, "SELRITIA");
            // The log lands in %TEMP%\SELRITIA\install.log for the account running the installer.
            m_LogPath = Path.Combine(m_SelritiaTemporaryFilePath, "install.log");
            //Create the logging directory if it doesn't exist
            if (!Directory.Exists(m_SelritiaTemporaryFilePath))
            {
                // The folder must exist before AppendAllText, which does not create directories.
                Directory.CreateDirectory(m_SelritiaTemporaryFilePath);
            }
        }
        #endregion


        /******************************
         * Static Public Methods
         * ****************************/
        #region Log Methods
        /// <summary>
        /// This method will log an Error message and perform the rollback
        /// process.
        /// </summary>
        /// <param name="message">Error Message to log</param>
        public static void Error(String message)
        {
            Log("ERROR: " + message);
            // Logs the message and then throws, so the caller never gets control back; the install
            // framework handles the exception.
            throw new InstallException(message + " Go to http://support.example/dcc/ for technical support.");
        }

        /// <summary>
        /// This method is used to log a warning message.
        /// </summary>
        /// <param name="message">The message to log</param>
        public static void Warn(String message)
        {
            Log("WARN: " + message);
        }

        /// <summary>
        /// This method will log an info message.
        /// </summary>
        /// <param name="message">The message to log</param>
        public static void Info(String message)
        {
            Log("INFO: " + message);
        }

        /// <summary>
        /// Logs a message to the log file
        /// </summary>
        /// <param name="message">The message to log</param>
        private static void Log(String message)
        {
            if (m_LoggingEnabled && !String.IsNullOrEmpty(m_LogPath))
            {
                try
                {
                    // Each line is opened, appended and closed on its own, so earlier lines stay
                    // in the file if the process is killed.
                    File.AppendAllText(m_LogPath, DateTime.Now.ToString() + " " + message + Environment.NewLine);
                }
                catch (Exception e)
                {
                    // Disable logging
                    EventLog.WriteEntry(m_ApplicationName, "Installation log failed to initialize. Disabling logging for the remainder of the installation. " + e.Message, EventLogEntryType.Error);
                    // After one failed write all logging stops for the rest of the process, so the
                    // event log gets one entry rather than one per message.
                    m_LoggingEnabled = false;
                }
            }
        }
        #endregion
    }//End class InstallLog
}//End namespace
