using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.UI.Windows;

namespace Intel.SELRITIA.Windows
{
    public class SELRITIAWindow : System.Windows.Window
    {
        #region protected members

        protected string m_strHelpFileName;
        protected bool m_bWindowLoadedLogged;

        #endregion

        #region Constructor

        public string HelpFileSectionName
        {
            set;
            get;
        }

        public SELRITIAWindow()
        {
            ResizeMode = ResizeMode.NoResize;

            // A static event keeps a reference to this window for the rest of the process unless
            // the handler is removed.
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);
            Closed += (objSender, objEventArgs) => SystemEvents.SessionEnding -= new SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        #endregion

        #region protected functions

        /// <summary>
        /// Usage is recorded only once the window has marked its load as logged.
        /// </summary>
        protected void LogFeatureUsage(string strFeatureName)
        {
            if (m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage(strFeatureName);
            }
        }

        /// <summary>
        /// Method to handle the KeyUp event
        /// Gets the key values from EventArgs and matches it to a key
        /// Handles the following keys:
        ///     F1: Opens the corresponding window's help section
        /// </summary>
        /// <param name="objSender">The IInputElement object who is raising the event</param>
        /// <param name="objEventArgs">The EventArgs object associated with the event and method</param>
        internal void KeyUpEventHandler(object objSender, System.Windows.Input.KeyEventArgs objEventArgs)
        {
            Key keyMatched = objEventArgs.Key;
            switch (keyMatched)
            {
                case Key.F1:
                    ShowHelpScreen(m_strHelpFileName);
                    break;
            }
        }

        /// <summary>
        /// Method to handle the KeyDown event
        /// Gets the key values from EventArgs and matches it to a key
        /// Handles the following combination of keys:
        ///     ALT+F4: Invokes the Window Closing method which closes the window
        /// </summary>
        /// <param name="objSender">The IInputElement object who is raising the event</param>
        /// <param name="objEventArgs">The EventArgs object associated with the event and method</param>
        internal void KeyDownEventHandler(object objSender, System.Windows.Input.KeyEventArgs objEventArgs)
        {
            // With Alt held, F4 arrives as a system key, so Key alone would report System rather
            // than F4.
            if ((objEventArgs.SystemKey == Key.F4) && (Keyboard.Modifiers == ModifierKeys.Alt))
            {
                Close();
            }
        }

        /// <summary>
        /// Method invoked when the help(?) window button is clicked
        /// It just calls another method to handle the help file opening
        /// </summary>
        /// <param name="objSender">The Button control object who raised the event</param>
        /// <param name="objEventArgs">The EventArgs object args of the event</param>
        internal void ShowHelpScreenEventHandler(object objSender, System.Windows.RoutedEventArgs objEventArgs)
        {
            ShowHelpScreen(m_strHelpFileName);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Method to handle the system's shutdown or logoff.
        /// </summary>
        /// <param name="objSender">The object which called this method.</param>
        /// <param name="objEventArgs">The EventArgs object args of the event</param>
        private void SystemEvents_SessionEnding(object objSender, SessionEndingEventArgs objEventArgs)
        {
            ((SELRITIA2)System.Windows.Application.Current.MainWindow).UnbindTheClient_OnDisconnect();

            // Unbinding goes through the main window, which must be an SELRITIA2, or the cast throws.
            LoggingManager.Post(AlertType.Information, "SELRITIAWindow::Application_SessionEnding()", "Unbind the client_OnDisconnect in SELRITIA2");
        }

        /// <summary>
        /// Method to open the relevant help section
        /// </summary>
        /// <param name="strPage">The CHM page to open</param>
        private void ShowHelpScreen(string strPage)
        {
            // The file is checked for and opened under the application base directory, so both
            // resolve to the same file whatever the working directory is.
            string strHelpFileName = "Intel_(R)_Desktop_Control_Center.chm";
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + strHelpFileName))
            {
                Help.ShowHelp(null, AppDomain.CurrentDomain.BaseDirectory + strHelpFileName, strPage);
            }
            else
            {
                LoggingManager.Post(AlertType.Error,
                    "Help file not found",
                    "The '" + strHelpFileName + "' file could not be found");

                // Besides being logged, the missing file is reported to the user in a modal dialog
                // that blocks until it is dismissed.
                ErrorWindow objErrorWindow = new ErrorWindow("Help file not found",
                    "The '" + strHelpFileName + "' file could not be found");
                objErrorWindow.ShowDialog();
            }
        }

        #endregion

        #region static members

        /// <summary>
        /// Shared colour brushes for the window styling; the grey brush is partly transparent, with
        /// alpha A5.
        /// </summary>
        protected static SolidColorBrush INTEL_GRAY = new SolidColorBrush(Color.FromArgb((byte)0xA5, (byte)0x06, (byte)0x08, (byte)0x08));
        protected static SolidColorBrush INTEL_BLUE = new SolidColorBrush(Color.FromArgb((byte)0xFF, (byte)0x07, (byte)0x5F, (byte)0xA7));

        #endregion
    }
}
