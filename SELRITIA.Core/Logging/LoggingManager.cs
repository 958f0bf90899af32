using System;

namespace Intel.SELRITIA.Logging
{
    public enum AlertType { Debug, Info, Error, FatalError, Warning, OneButtonPrompt, TwoButtonPrompt,
        Information, Verbose, Exception, Critical, Special, ExceptionCritical, Alert, EventSniffer,
        Medium, High, Low, Tracking, Broadcast, Issue, ScheduledDebug };
    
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
                    case AlertType.Exception:
                    case AlertType.Issue:
                    case AlertType.High:
                        LoggerProxy.LogErrorMessage(title, message);
                        break;
                    case AlertType.Critical:
                    case AlertType.ExceptionCritical:
                        LoggerProxy.LogFatalMessage(title, message);
                        break;
                    case AlertType.Warning:
                    case AlertType.Alert:
                    case AlertType.Medium:
                        LoggerProxy.LogWarningMessage(title, message);
                        break;
                    case AlertType.Debug:
                    case AlertType.Verbose:
                    case AlertType.ScheduledDebug:
                    case AlertType.EventSniffer:
                        LoggerProxy.LogDebugMessage(title, message);
                        break;
                    case AlertType.Info:
                    case AlertType.Information:
                    case AlertType.Special:
                    case AlertType.Low:
                    case AlertType.Tracking:
                    case AlertType.Broadcast:
                        LoggerProxy.LogInfoMessage(title, message);
                        break;
            }
            
            return null;
        }
    }
}
