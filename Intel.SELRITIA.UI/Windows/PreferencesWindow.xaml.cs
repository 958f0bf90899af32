/*
 * Code-behind for a preferences window covering temperature unit, warning messages, proxy use and
 * address, update and survey notifications. When the window loads, its controls are filled from
 * Preferences.Preferences, and each click or text edit writes straight back into that store. Save
 * and Restore persist the store, then reload the controls and raise OnTempUnitChange. Closing asks
 * whether to apply or discard anything still dirty and raises OnUserPreferenceClose. The survey
 * button follows Settings.Default.SurveyAvailableUrl, watched through a SettingChanging
 * subscription taken in the constructor and released in OnClosed.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.UI.Controls;
using Intel.SELRITIA.Utilities;


namespace Intel.SELRITIA.UI.Windows
{
    public partial class PreferencesWindow : WindowBase
    {
        // Used to save off background and border colors of controls that can be refreshed
        private Brush m_DefaultBorderBrush;
        /// <summary>
        /// Paired with m_DefaultBorderBrush so SetProxyValidState can restore whichever border
        /// suits the box's current enabled state.
        /// </summary>
        private Brush m_DefaultDisabledBorderBrush;
        public PreferencesWindow()
        {
            InitializeComponent();

            // Subscribes to the static Settings.Default; the matching unsubscribe is in OnClosed.
            Settings.Default.SettingChanging += Default_SettingChanging;
            
            // Save off default background and border color of controls for when the invalid texbox input needs to
            // be cleared.  This simple approach only works with a white background.
            ProxyAddressTextBox.IsEnabled = false;
            // The disabled brush is read first, then the box is re-enabled, so it ends enabled
            // with both brushes captured. UserPreferences_Loaded later sets the real enabled state
            // from ProxyEnabled.
            m_DefaultDisabledBorderBrush = ProxyAddressTextBox.BorderBrush;
            ProxyAddressTextBox.IsEnabled = true;
            m_DefaultBorderBrush = ProxyAddressTextBox.BorderBrush;
        }

        /// <summary>
        /// Raised after any successful save, restore or apply, so subscribers can react to a
        /// possibly changed temperature unit.
        /// </summary>
        public event UserPreferenceTempChange OnTempUnitChange;
        /// <summary>
        /// Raised from UserPreferencesWindow_Closing each time that handler runs.
        /// </summary>
        public event UserPreferenceClose OnUserPreferenceClose;

        private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Closing still runs OnClosing, so pending changes are prompted for there, not here.
            Close();
        }

        private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }

        private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            // DragMove throws InvalidOperationException when the left button is not down; that
            // case is only logged at Debug level and ignored.
            try
            {
                // Begin dragging the window
                DragMove();
            }
            catch (InvalidOperationException exception)
            {
                // Enable dragging the window only when the primary mouse button (left) is pressed
                LoggingManager.Post(AlertType.Debug, "None primary mouse button pressed", exception);
            }
        }



        private void UserPreferences_Loaded(object objSender, RoutedEventArgs objEventArgs)
        {
            // The flag is set on the first call only; later calls from Save and Restore leave it
            // as is.
            if (!m_bWindowLoadedLogged)
            {
                m_bWindowLoadedLogged = true;
            }

            try
            {
                // Each stored boolean is mapped onto a pair of radio buttons, and both buttons are
                // set explicitly so the pair never shows two checked or none.
                if (Preferences.Preferences.TemperatureUnit == TemperatureUnit.Celsius)
                {
                    TempCelsiusRadioButton.IsChecked = true;
                    TempFahrenheitRadioButton.IsChecked = false;
                }
                else
                {
                    TempCelsiusRadioButton.IsChecked = false;
                    TempFahrenheitRadioButton.IsChecked = true;
                }

                if (Preferences.Preferences.WarningsEnabled)
                {
                    WarningMessagesEnableRadioButton.IsChecked = true;
                    WarningMessagesDisableRadioButton.IsChecked = false;
                }
                else
                {
                    WarningMessagesEnableRadioButton.IsChecked = false;
                    WarningMessagesDisableRadioButton.IsChecked = true;
                }

                ProxyInternetConnectionCheckbox.IsChecked = Preferences.Preferences.ProxyEnabled;
                ProxyAddressTextBox.Text = Preferences.Preferences.ProxyUrl;
                // The address box is editable only while the proxy override is on.
                if (Preferences.Preferences.ProxyEnabled)
                    ProxyAddressTextBox.IsEnabled = true;
                else
                    ProxyAddressTextBox.IsEnabled = false;            

                if (Preferences.Preferences.UpgradeNotificationsEnabled)
                {
                    UpdateNotificationEnableRadioButton.IsChecked = true;
                    UpdateNotificationDisableRadioButton.IsChecked = false;
                }
                else
                {
                    UpdateNotificationEnableRadioButton.IsChecked = false;
                    UpdateNotificationDisableRadioButton.IsChecked = true;
                }

                if (Preferences.Preferences.SurveyNotificationsEnabled)
                {
                    SurveyNotificationEnableRadioButton.IsChecked = true;
                    SurveyNotificationDisableRadioButton.IsChecked = false;
                }
                else
                {
                    SurveyNotificationEnableRadioButton.IsChecked = false;
                    SurveyNotificationDisableRadioButton.IsChecked = true;
                }

                // The survey button is shown only while a survey URL is stored; an empty or null
                // URL collapses it.
                if (!String.IsNullOrEmpty(Settings.Default.SurveyAvailableUrl))
                {
                    TakeSurveyNowButton.Visibility = Visibility.Visible;
                }
                else
                {
                    TakeSurveyNowButton.Visibility = Visibility.Collapsed;
                }
              
            }

            catch (Exception exception)
            {
                // A load failure both notifies the user and logs; the controls may then be partly
                // filled.
                NotificationManager.Post(AlertType.Error, "Error loading the Preferences palette", exception.Message);
                LoggingManager.Post(AlertType.Error, PreferenceResources.Error, exception);
            }
            // Runs outside the try block, so the updates panel is taken out of the second column
            // even when loading failed.
            stplSecondColumn.Children.Remove(stackpanel_Updates);
        }

        //basic validation for proxy textbox
        private bool ValidateProxyText()
        {
            Regex reg = new Regex(@"^(http|https)://", RegexOptions.IgnoreCase);
            if (reg.IsMatch(ProxyAddressTextBox.Text))
            {
                SetProxyValidState(true);
                return true;
            }
            else
            {
                SetProxyValidState(false); 
                ProxyAddressTextBox.SelectAll();
                return false;
            }
        }

        private void SavePreferencesButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Usage is logged before the save, so it is recorded even if the save throws.
            LogFeatureUsage("SELRITIA.UserPreferences.SavePreferences");
            try
            {
                using (new WaitCursor())
                {
                    Preferences.Preferences.SavePreferences();
                    // Passing nulls is allowed because the handler ignores both arguments; it
                    // refreshes the controls from the stored values.
                    UserPreferences_Loaded(null, null);
                    OnTempUnitChange();
                }
            }
            catch (Exception exception)
            {
                LoggingManager.Post(AlertType.Error, PreferenceResources.Error, exception);
                // Save failures are shown in a modal error window owned by this window, unlike
                // Restore failures, which are only logged.
                new ErrorWindow(PreferenceResources.Error, exception) { Owner = this }.ShowDialog();
            }
        }

        //sets the fahrenheit states
        private void TempFahrenheitRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Changes go straight into Preferences.Preferences and stay pending until
            // SavePreferences, or until Reset in CheckForPendingChanges discards them.
            Preferences.Preferences.TemperatureUnit = TemperatureUnit.Fahrenheit;
            TempFahrenheitRadioButton.IsChecked = true;
            TempCelsiusRadioButton.IsChecked = false;
        }       
   
        //sets the celcius states
        private void TempCelsiusRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.TemperatureUnit = TemperatureUnit.Celsius;
            TempFahrenheitRadioButton.IsChecked = false;
            TempCelsiusRadioButton.IsChecked = true;
        }

        //handles logic for enabling warning messages
        private void WarningMessagesEnableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.WarningsEnabled = true;
        }

        //handles logic for disabling warning messages
        private void WarningMessagesDisableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.WarningsEnabled = false;
        }

        //Toggles the proxy overrie to be emabled or disabled depending on the state of the check box
        private void ProxyInternetConnectionCheckbox_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // The same checkbox state drives both the stored flag and whether the address box is
            // editable.
            Preferences.Preferences.ProxyEnabled = ProxyInternetConnectionCheckbox.IsChecked.Value;
            if (Convert.ToBoolean(ProxyInternetConnectionCheckbox.IsChecked))
            {
                ProxyAddressTextBox.IsEnabled = true;
            }
            else
            { 
                ProxyAddressTextBox.IsEnabled = false;
            }
        }

        //handles UI logic for update notifications
        private void UpdateNotificationEnableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.UpgradeNotificationsEnabled = true;
        }

        //handles UI logic for update notifications
        private void UpdateNotificationDisableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.UpgradeNotificationsEnabled = false;
        }

        //handles UI logic for survey notifications
        private void SurveyNotificationEnableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.SurveyNotificationsEnabled = true;
        }

        //handles UI logic for survey notifications
        private void SurveyNotificationDisableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Preferences.Preferences.SurveyNotificationsEnabled = false;
        }

        private void RestoreDefaultButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            LogFeatureUsage("SELRITIA.UserPreferences.RestorePreferences");
            try
            {
                using (new WaitCursor())
                {
                    // Restore alone only changes the in-memory values; the Save that follows
                    // writes them out.
                    Preferences.Preferences.RestorePreferences();
                    Preferences.Preferences.SavePreferences();  // Restore then Save updates the user config file.
                    UserPreferences_Loaded(null, null);
                    OnTempUnitChange();
                }
            }
            catch (Exception exception)
            {
                // Errors here are logged only, with no dialog, and OnTempUnitChange is not raised.
                LoggingManager.Post(AlertType.Error, PreferenceResources.Error, exception);
            }

        }

        private void UserPreferencesWindow_Closing(object objSender, CancelEventArgs objEventArgs)
        {
            // Runs on every close path, after any apply or discard chosen in OnClosing.
            OnUserPreferenceClose();
        }

        /// <summary>
        /// A parameterless delegate used only to queue HideSurveyNotification on the dispatcher.
        /// </summary>
        private delegate void CloseWindowDelegate(); 

        /// <summary>
        /// SettingChanging fires before the new value is stored. The name is matched ignoring case,
        /// and only a change to an empty URL hides the button.
        /// </summary>
        private void Default_SettingChanging(object sender, SettingChangingEventArgs e)
        {
            if (String.Compare(e.SettingName, "SurveyAvailableUrl", true) == 0)
            {
                if (String.IsNullOrEmpty(e.NewValue.ToString()))
                {
                    // BeginInvoke queues the hide on this window's UI thread, so the setting can
                    // be cleared from any thread without touching the button directly.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new CloseWindowDelegate(HideSurveyNotification));
                }
            }
        }

        private void SetProxyValidState(bool bState)
        { 
            // A valid state restores the default border that matches the box's enabled state; an
            // invalid state always uses red.
            if (bState)
            {
                if (ProxyAddressTextBox.IsEnabled)
                {
                    ProxyAddressTextBox.BorderBrush = m_DefaultBorderBrush;
                }
                else
                {
                    ProxyAddressTextBox.BorderBrush = m_DefaultDisabledBorderBrush;
                }
            }
            else
            {
                ProxyAddressTextBox.BorderBrush = Brushes.Red;
            }
        }

        private void TakeSurveyNowButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The log message records the survey version and configuration URL before the
                // browser is launched.
                LoggingManager.Post(AlertType.Information,
                                        "Taking survey now",
                                        String.Format("Version: {0}, URL: {1}", Settings.Default.SurveyAvailableVersion, Settings.Default.SurveyConfigurationUrl));
                // Process.Start opens the URL with the system's default handler; a failure lands
                // in the catch, which tells the user the survey is inactive.
                Process.Start(Settings.Default.SurveyAvailableUrl);

                // Storing the taken version in PreviousSurveyVersion and saving it records that
                // this survey version was taken.
                Preferences.Preferences.PreviousSurveyVersion = Settings.Default.SurveyAvailableVersion;
                Preferences.Preferences.SavePreferences();
            }
            catch (Exception exception)
            {
                NotificationManager.Post(AlertType.Error, "The survey has been inactivated.", "");
                LoggingManager.Post(AlertType.Error, "The survey has been inactivated.", exception);
            }
            finally
            {
                // The finally block runs on success and failure alike, so the survey is offered
                // once per click either way.
                HideSurveyNotification();

                // Clearing the URL raises SettingChanging, which queues HideSurveyNotification a
                // second time; hiding twice has no further effect.
                Settings.Default.SurveyAvailableUrl = "";
                Settings.Default.SurveyAvailableVersion = 0.0;
                Settings.Default.Save();
            }
        }

        private void HideSurveyNotification()
        {
            TakeSurveyNowButton.Visibility = Visibility.Collapsed;
        }

        //asks whether pending changes are applied or discarded
        private void CheckForPendingChanges()
        {
            // Without pending changes, the window closes with no prompt.
            if (Preferences.Preferences.IsDirty())
            {
                TwoButtonMessage message = new TwoButtonMessage("Would you like to apply or discard pending changes before closing?", "Apply", "Discard");
                message.Owner = this;
                message.ShowDialog();

                // Only the left button, labelled Apply, saves; any other result, including closing
                // the dialog, discards.
                if (message.DialogResult == ButtonState.LeftButtonClicked)
                {
                    Preferences.Preferences.SavePreferences();
                    LogFeatureUsage("SELRITIA.UserPreferences.SavePreferences");
                    OnTempUnitChange();
                }
                else
                {
                    // Discard the changes
                    Preferences.Preferences.Reset();
                }
            }
        }

        /// <summary>
        /// This also fires when UserPreferences_Loaded assigns the stored URL, which writes that
        /// same value back.
        /// </summary>
        private void ProxyAddressTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // User has changed the proxy address, update proxy settings
            Preferences.Preferences.ProxyUrl = ProxyAddressTextBox.Text;
        }

        #region Overides

        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs before the base handling, so the apply or discard prompt appears every time the
            // window closes, whether by X, Cancel or any other path.
            CheckForPendingChanges();            


            // The prompt runs before the base handling, so its save or discard is done before any
            // Closing subscribers run.
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching from the static Settings.Default keeps it from holding this closed window
            // and from calling the handler afterwards.
            Settings.Default.SettingChanging -= Default_SettingChanging;
            base.OnClosed(e);
        }
        #endregion



    }
}
