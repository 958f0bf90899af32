using System;

namespace Intel.SELRITIA.Logging
{
    public enum AlertType { Debug, Info, Error, FatalError, Warning, OneButtonPrompt, TwoButtonPrompt };
    
    /// <summary>
    /// Defines a LoggingManager class which acts as the main logging class
    /// </summary>
    public static class LoggingManager
    {
        /// <summary>
        /// Initializes the LoggingManager instance
        /// </summary>
        static LoggingManager()
        {
        }

        /// <summary>
        /// Logs a specified exception
        /// </summary>
        /// <param name="alertType">The type of the alert</param>
        /// <param name="title">The caption</param>
        /// <param name="ex">The exception</param>
        /// <returns>Null</returns>
        public static object Post(AlertType alertType, string title, Exception ex)
        {
            // Only Warning goes to the warning level; every other alert type, including Debug and
            // Info, is logged as fatal.
            if (alertType == AlertType.Warning)
                LoggerProxy.LogWarnException(title, ex);
            else
                LoggerProxy.LogFatalException(title, ex);
            // Always returns null, so callers cannot use the result to tell which level was used.
            return null;
        }

        /// <summary>
        /// Logs a specific message
        /// </summary>
        /// <param name="alertType">The type of the alert</param>
        /// <param name="title">The caption</param>
        /// <param name="message">The message</param>
        /// <returns>Null</returns>
        public static object Post (AlertType alertType, string title, string message)
        {
            // OneButtonPrompt, TwoButtonPrompt and any undefined value match no case and are
            // silently dropped.
            switch (alertType)
            {
                    // Error and FatalError both log at error level, never at fatal.
                    case AlertType.Error:
                    case AlertType.FatalError:
                        LoggerProxy.LogErrorMessage(title, message);
                        break;
                    case AlertType.Warning:
                        LoggerProxy.LogWarningMessage(title, message);
                        break;
                    case AlertType.Debug:
                        LoggerProxy.LogDebugMessage(title, message);
                        break;
                    case AlertType.Info:
                        LoggerProxy.LogInfoMessage(title, message);
                        break;
            }
            
            return null;
        }
    }
}
