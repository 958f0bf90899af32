namespace Intel.SELRITIA
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Preferences;
    using Intel.SELRITIA.UI.Windows;
    using Intel.SELRITIA.Utilities;
    using Settings = Intel.SELRITIA.Preferences.Settings;

    public partial class App : Application
    {
        private bool m_RestartOnCorruption = false;

        public static bool IsShuttingDown = false;

        #region Events

        /// <summary>
        /// Handles the Exit event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.ExitEventArgs"/> instance containing the event data.</param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            LoggingManager.Post(AlertType.Information, "SELRITIA2 Exit", "Exit");
            LoggingManager.Post(AlertType.Information, "SELRITIA2 Exit", string.Format("Application Exit Code={0}", e.ApplicationExitCode));

            // Skipped when startup restarted the process because of a corrupt configuration, so
            // the short-lived instance does not write the feature usage log.
            if (!this.m_RestartOnCorruption)
            {
                FeatureUsageLog.WriteFeatureUsageLog(SELRITIA2.Settings.FeatureUseLogFileName);
            }
        }

        /// <summary>
        /// Handles the SessionEnding event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.SessionEndingCancelEventArgs"/> instance containing the event data.</param>
        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            LoggingManager.Post(AlertType.Information, "SELRITIA2 Session Ending", "Session Ending");
            LoggingManager.Post(AlertType.Information, "SELRITIA2 Exit", string.Format("Reason Session Ending={0}", e.ReasonSessionEnding));

            // Static flag so other parts of the program can tell that Windows is logging off or
            // shutting down.
            IsShuttingDown = true;
        }

        /// <summary>
        /// Handles the Startup event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.StartupEventArgs"/> instance containing the event data.</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            LoggingManager.Post(AlertType.Special, "", "-------------------------------------------------------------------------------");
            LoggingManager.Post(AlertType.Special, "SELRITIA Startup", "SELRITIA v" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " starting up");

            LoggingManager.Post(AlertType.Information, "SELRITIA Startup", "Checking for configuration file corruption");
            // A false result means the corrupt file was deleted, so this instance relaunches
            // itself from its own base directory and quits.
            // The flag is kept so that Exit skips writing the feature usage log for this aborted
            // run.
            this.m_RestartOnCorruption = !VerifyConfiguration();
            if (this.m_RestartOnCorruption)
            {
                LoggingManager.Post(AlertType.Information, "SELRITIA Startup", "Configuration file corruption found, restarting the application");
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName);
                Shutdown();
                return;
            }

            LoggingManager.Post(AlertType.Information, "Is user role administrator", SELRITIA2.IsUserAdmin.ToString());
            // SELRITIA must be run by an administrator
            if (!SELRITIA2.IsUserAdmin)
            {
                LoggingManager.Post(AlertType.Critical, "Administrator Privileges Required", "SELRITIA requires administrator privileges to run. Please log in as an administrator or contact your administrator to run SELRITIA.");
                ErrorWindow w = new ErrorWindow("Administrator Privileges Required", "SELRITIA requires administrator privileges to run. Please log in as an administrator or contact your administrator to run SELRITIA.");
                w.ShowDialog();
                Shutdown();
                return;
            }

            LoggingManager.Post(AlertType.Information, "SELRITIA2 OnStartup", "Checking for existing instance of SELRITIA");

            // SELRITIA has an instance check for single instance
            Process[] instList = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            LoggingManager.Post(AlertType.Information, "SELRITIA2 OnStartup", "Got the process");

            // The count includes this process, so one entry is the normal case. Two copies started
            // together can each see the other and both exit.
            if (instList.Length > 1)
            {
                LoggingManager.Post(AlertType.Critical, Resource.SELRITIATitle, Resource.singleInstanceText);
                ErrorWindow w = new ErrorWindow(Resource.SELRITIATitle, Resource.singleInstanceText);
                w.ShowDialog();
                Shutdown();
                return;
            }

            LoggingManager.Post(AlertType.Information, "Platform validation", "Starting validation");
            LoggingManager.Post(AlertType.Information, "Platform validation", "Ending validation. Platform valid? " + IntelMotherboard.IsSupportedExtremeSeries);

            // Checked after the admin and single-instance checks. Each rejected check shows a
            // modal dialog and shuts down before any feature usage data is read.
            if (!IntelMotherboard.IsSupportedExtremeSeries)
            {
                LoggingManager.Post(AlertType.Critical, Resource.ErrorUnsupportedPlatformTitle, Resource.ErrorUnsuppportedPlatformMessage);
                ErrorWindow w = new ErrorWindow(Resource.ErrorUnsupportedPlatformTitle, Resource.ErrorUnsuppportedPlatformMessage);
                w.ShowDialog();
                Shutdown();
                return;
            }

            LoggingManager.Post(AlertType.Information, "SELRITIA2 OnStartup", "Initializing Feature Use Log");   
            // initialize feature usage logging
            FeatureUsageLog.ReadFeatureUsageLog(SELRITIA2.Settings.FeatureUseLogFileName);
            FeatureUsageLog.LogFeatureUsage(Assembly.GetExecutingAssembly().GetName().Version.ToString());
            FeatureUsageLog.SetVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString());
            FeatureUsageLog.SetApplicationName(Assembly.GetExecutingAssembly().GetName().Name.ToString());

            FeatureUsageLog.LogFeatureUsage("SELRITIA");

            // The main window is set only after every check passes. A rejected start returns
            // earlier and never opens it.
            StartupUri = new Uri("SELRITIA2.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Handles the DispatcherUnhandledException event of the App control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Threading.DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private void App_DispatcherUnhandledException(
            object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            // Hides every open window so that only the fatal error dialog stays visible. The
            // dialog is shown in the taskbar because no owner window remains.
            foreach (Window window in Windows)
            {
                window.Hide();
            }

            LoggingManager.Post(AlertType.Critical, Resource.fatalErrorTitle, e.Exception);

            ErrorWindow win = new ErrorWindow(Resource.fatalErrorTitle, Resource.fatalErrorMessage);
            win.ShowInTaskbar = true;
            win.ShowDialog();

            // Marks the exception as handled so that WPF does not end the process before the usage
            // log is written and Shutdown runs.
            e.Handled = true;

            FeatureUsageLog.WriteFeatureUsageLog(Settings.Default.FeatureUseLogFileName);

            Shutdown();
        }

        #endregion

        /// <summary>
        /// Returns false only when reading or upgrading the settings throws a configuration error
        /// and the offending file is deleted so that the next launch starts from defaults.
        /// </summary>
        private bool VerifyConfiguration()
        {
            try
            {
                // Upgrade the settings from the previous version
                if (Settings.Default.UpgradeSettings)
                {
                    Settings.Default.Upgrade();
                    Settings.Default.UpgradeSettings = false;
                    Settings.Default.Save();
                }
            }
            catch (System.Configuration.ConfigurationErrorsException confErrorEx)
            {
                // The file name may be on the exception itself or only on its inner exception.
                // When it is on neither, or the file remains, true is returned and no restart
                // follows.
                string fileName = "";
                if (!String.IsNullOrEmpty(confErrorEx.Filename))
                {
                    fileName = confErrorEx.Filename;
                }
                else if (confErrorEx.InnerException is System.Configuration.ConfigurationErrorsException)
                {
                    fileName = ((System.Configuration.ConfigurationErrorsException)confErrorEx.InnerException).Filename;
                }
                System.Diagnostics.EventLog.WriteEntry(SELRITIA2.Settings.Global_ApplicationName, "Configuration file is corrupted. Application will now attempt to remove file " + fileName, EventLogEntryType.Error);

                if (!String.IsNullOrEmpty(fileName))
                {
                    File.Delete(fileName);
                    // Short pause before checking whether the delete has taken effect, so the
                    // event log records the actual outcome.
                    Thread.Sleep(100);
                    if (!File.Exists(fileName))
                    {
                        System.Diagnostics.EventLog.WriteEntry(SELRITIA2.Settings.Global_ApplicationName, "Configuration file was successfully removed. " + fileName, EventLogEntryType.Information);
                    }
                    else
                    {
                        System.Diagnostics.EventLog.WriteEntry(SELRITIA2.Settings.Global_ApplicationName, "Configuration file was not able to be removed. Please remove this file manually. " + fileName, EventLogEntryType.Error);
                    }
                }
                return String.IsNullOrEmpty(fileName) || File.Exists(fileName);
            }

            return true;
        }
    }
}
