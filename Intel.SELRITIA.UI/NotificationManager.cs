using System.Windows;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.UI.Windows;

namespace Intel.SELRITIA.UI
{
    /// <summary>
    /// Displays alert notifications to the user.
    /// </summary>
    public static class NotificationManager
    {
        #region Constructors
        static NotificationManager()
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Produces a visual indication that an event has occurred - e.g. applying settings.
        /// </summary>
        /// <param name="alertType">Kind of alert; errors and broadcasts are shown in a dialog</param>
        /// <param name="title">Title of the alert</param>
        /// <param name="message">Message that should appear in the body of the alert</param>
        /// <returns>Always null</returns>
        public static object Post(AlertType alertType, string title, string message)
        {
            ErrorWindow errorWindow;
            switch (alertType)
            {
                case AlertType.Warning:
                    break;
                case AlertType.Error:
                    errorWindow = new ErrorWindow(title, message);
                    errorWindow.ShowDialog();
                    break;
                case AlertType.Broadcast:
                    AlertWindow alertWindow = new AlertWindow(message);
                    alertWindow.ShowDialog();
                    break;
                default:
                    break;
            }
            return null;
        }
        #endregion
    }
}
