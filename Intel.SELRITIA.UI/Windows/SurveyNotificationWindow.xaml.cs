namespace Intel.SELRITIA.UI.Windows
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Threading;
    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Preferences;

    /// <summary>
    /// Interaction logic for SurveyNotificationWindow.xaml
    /// </summary>
    public partial class SurveyNotificationWindow : Window
    {
        private double m_Version;
        private string m_Url;

        private delegate void CloseWindowDelegate();
        private delegate bool FocusWindowDelegate();

        /// <summary>
        /// Gets or sets the Survey version number
        /// </summary>
        public double SurveyVersion
        {
            get
            {
                return m_Version;
            }
            set
            {
                m_Version = value;
            }
        }

        /// <summary>
        /// Gets or sets url to the survey
        /// </summary>
        public string SurveyUrl
        {
            get
            {
                return m_Url;
            }
            set
            {
                m_Url = value;
            }
        }

        /// <summary>
        /// Default constructor...will not display a valid link
        /// </summary>
        public SurveyNotificationWindow()
        {
            this.InitializeComponent();

            // Show current preference...THIS IS DIFF THAN OTHER WINDOWS (check and not hide)
            this.chkSurveyDisabled.IsChecked = !Intel.SELRITIA.Preferences.Preferences.SurveyNotificationsEnabled;
            // Static event subscription, removed again in OnClosed so Settings.Default does not
            // keep this window reachable after it closes.
            Settings.Default.SettingChanging += new SettingChangingEventHandler(Default_SettingChanging);
        }

        /// <summary>
        /// Constructor that will properly display the survey link
        /// </summary>
        /// <param name="version">Version number</param>
        /// <param name="url">Web link</param>
        public SurveyNotificationWindow(double version, string url) : this()
        {
            // The chained constructor has already run InitializeComponent and loaded the checkbox
            // state.
            m_Version = version;
            m_Url = url;
        }

        private void btnTakeSurveyNow_Click(object sender, RoutedEventArgs e)
        {
            NotificationManager.Post(
                AlertType.Info, 
                "Survey Notification",
                string.Format("Taking survey - version: {0}, url: {1}", m_Version, m_Url));

            try
            {
                // The version and preference are saved before the browser starts, so a failing
                // Process.Start does not lose them.
                Intel.SELRITIA.Preferences.Preferences.PreviousSurveyVersion = m_Version;
                // NOTE the workflow is explicitly inverse for this dialog
                Intel.SELRITIA.Preferences.Preferences.SurveyNotificationsEnabled = !this.chkSurveyDisabled.IsChecked.Value;
                Intel.SELRITIA.Preferences.Preferences.SavePreferences();
                this.Close();
                Process.Start(m_Url);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(
                    AlertType.Error,
                    "Survey Notification",
                    ex);
            }
            finally
            {
                // Ensure setting to not pop up errantly on restart
                Settings.Default.SurveyAvailableUrl = string.Empty;
                // Runs even when the launch fails, so the same pending survey is not offered again
                // on the next start.
                Settings.Default.SurveyAvailableVersion = 0.0;
            }
        }

        /// <summary>
        /// Fires for every setting change while the window is open.
        /// </summary>
        private void Default_SettingChanging(object sender, SettingChangingEventArgs e)
        {
            // Errant notification may break down network and get cached properly...hence close it
            if (string.Compare(e.SettingName, "SurveyAvailableUrl", true) == 0)
            {
                // Throws if the new value is null, because ToString is called on it.
                if (string.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    LoggingManager.Post(
                        AlertType.Info,
                        "Survey Notification",
                        "Closing survey notification.");

                    // Must ensure to close on the UI thread
                    this.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        new CloseWindowDelegate(this.Close));
                }
            }
        }

        private void btnTakeSurveyLater_Click(object sender, RoutedEventArgs e)
        {
            LoggingManager.Post(
                AlertType.Info,
                "Survey Notification",
                "Taking survey later");

            // NOTE the workflow is explicitly inverse for this dialog
            Intel.SELRITIA.Preferences.Preferences.SurveyNotificationsEnabled = !this.chkSurveyDisabled.IsChecked.Value;
            Intel.SELRITIA.Preferences.Preferences.SavePreferences();
            // The checkbox means "disabled", so the stored "enabled" preference is its inverse.
            // IsChecked.Value assumes the box is never indeterminate.
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            LoggingManager.Post(
                AlertType.Info,
                "Survey Notification",
                "Closing survey notification (default to take survey later)");

            // NOTE the workflow is explicitly inverse for this dialog
            Intel.SELRITIA.Preferences.Preferences.SurveyNotificationsEnabled = !this.chkSurveyDisabled.IsChecked.Value;
            Intel.SELRITIA.Preferences.Preferences.SavePreferences();
            this.Close();
        }

        /// <summary>
        /// Put focus onto owner window!
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Settings.Default.SettingChanging -= new SettingChangingEventHandler(Default_SettingChanging);

            if (this.Owner != null)
            {
                // Focus is queued on the owner's dispatcher so it runs after this window has
                // finished closing.
                this.Owner.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new FocusWindowDelegate(this.Owner.Focus));
            }
        }
    }
}
