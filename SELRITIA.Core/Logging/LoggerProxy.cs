using System;
using NLog;

namespace Intel.SELRITIA.Logging
{
    /// <summary>
    /// Serializes calls into one shared NLog logger, with a separate lock per method.
    /// </summary>
    internal static class LoggerProxy
    {
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockException;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockWarnException;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockFatalException;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockDebugMessage;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockInfoMessage;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockWarningMessage;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockErrorMessage;
        /// <summary>
        /// The lock object for synchronization
        /// </summary>
        private static object g_objLockFatalMessage;
        /// <summary>
        /// The logger instance shared across selritia
        /// </summary>
        private static Logger g_objLogger;

        /// <summary>
        /// Initializes the LoggerProxy instance
        /// </summary>
        static LoggerProxy()
        {
            // The locks must exist before any public method runs; the static constructor
            // guarantees this ahead of the first call.
            g_objLockException = new object();
            g_objLockWarnException = new object();
            g_objLockFatalException = new object();
            g_objLockDebugMessage = new object();
            g_objLockInfoMessage = new object();
            g_objLockWarningMessage = new object();
            g_objLockErrorMessage = new object();
            g_objLockFatalMessage = new object();
            g_objLogger = LogManager.GetCurrentClassLogger ();
        }

        /// <summary>
        /// Logs an error exception
        /// </summary>
        /// <param name="strMessageText">A additional message text</param>
        /// <param name="objException">The occurred exception</param>
        public static void LogException(string strMessageText, Exception objException)
        {
            // Each method has its own lock, so calls to different methods can still run at the
            // same time on the shared logger; only concurrent calls to the same method are
            // serialized.
            lock (g_objLockException)
            {
                g_objLogger.ErrorException(strMessageText, objException);
            }
        }

        /// <summary>
        /// Logs a warning exception
        /// </summary>
        /// <param name="strMessageText">A additional message text</param>
        /// <param name="objException">The occurred exception</param>
        public static void LogWarnException(string strMessageText, Exception objException)
        {
            lock (g_objLockWarnException)
            {
                g_objLogger.WarnException(strMessageText, objException);
            }
        }

        /// <summary>
        /// Logs a fatal exception
        /// </summary>
        /// <param name="strMessageText">A additional message text</param>
        /// <param name="objException">The occurred exception</param>
        public static void LogFatalException(string strMessageText, Exception objException)
        {
            lock (g_objLockFatalException)
            {
              g_objLogger.FatalException(strMessageText, objException);
            }
        }

        /// <summary>
        /// Logs a debug message
        /// </summary>
        /// <param name="strMessageTitle">The message title</param>
        /// <param name="strMessageText">The message text</param>
        public static void LogDebugMessage(string strMessageTitle, string strMessageText)
        {
            lock (g_objLockDebugMessage)
            {
               // Title and text are joined with a colon, so a title of "Save" and text "done" log
               // as "Save:done"; a null title gives ":done".
               g_objLogger.Debug(strMessageTitle + ":" + strMessageText);
            }
        }

        /// <summary>
        /// Logs an info message
        /// </summary>
        /// <param name="strMessageTitle">The message title</param>
        /// <param name="strMessageText">The message text</param>
        public static void LogInfoMessage(string strMessageTitle, string strMessageText)
        {
            lock (g_objLockInfoMessage)
            {
                g_objLogger.Info(strMessageTitle + ":" + strMessageText);
            }
        }

        /// <summary>
        /// Logs a warning message
        /// </summary>
        /// <param name="strMessageTitle">The message title</param>
        /// <param name="strMessageText">The message text</param>
        public static void LogWarningMessage(string strMessageTitle, string strMessageText)
        {
            lock (g_objLockWarningMessage)
            {
                g_objLogger.Warn(strMessageTitle + ":" + strMessageText);
            }
        }

        /// <summary>
        /// Logs a error message
        /// </summary>
        /// <param name="strMessageTitle">The message title</param>
        /// <param name="strMessageText">The message text</param>
        public static void LogErrorMessage(string strMessageTitle, string strMessageText)
        {
            lock (g_objLockErrorMessage)
            {
                g_objLogger.Error(strMessageTitle + ":" + strMessageText);
            }
        }

        /// <summary>
        /// Logs a fatal message
        /// </summary>
        /// <param name="strMessageTitle">The message title</param>
        /// <param name="strMessageText">The message text</param>
        public static void LogFatalMessage(string strMessageTitle, string strMessageText)
        {
            lock (g_objLockFatalMessage)
            {
                g_objLogger.Fatal(strMessageTitle + ":" + strMessageText);
            }
        }
    }
}
