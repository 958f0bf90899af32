/*
 * Edits the user's preferences in a dialog whose controls write straight into the Preferences
 * store. Preferences keeps those edits pending until SavePreferences is called.
 * UserPreferences_Loaded copies the stored values into the controls. Save and Restore Defaults
 * call it again after saving and then raise OnTempUnitChange. On close, OnClosing asks whether
 * pending edits should be applied or discarded. A handler on the application settings, together
 * with the Take Survey Now button, hides the survey button once the survey URL is cleared, and
 * this can happen from another thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Properties;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Intel.SELRITIA.Windows
{
  /// <summary>
  /// User Preferences Window
  /// </summary>
  public partial class UserPreferences : SELRITIAWindow
  {
    /// <summary>
    /// Captured in the constructor with the proxy box enabled; SetProxyValidState puts it back when
    /// the text is valid again.
    /// </summary>
    private Brush m_DefaultBorderBrush;
    /// <summary>
    /// Captured the same way with the box disabled, so a valid but disabled box returns to the gray
    /// border.
    /// </summary>
    private Brush m_DefaultDisabledBorderBrush;

    /// <summary>
    /// User Preference temperature unit change event.
    /// </summary>
    public event UserPreferenceTempChange OnTempUnitChange;

    /// <summary>
    /// User Preference close send event.
    /// </summary>
    public event UserPreferenceClose OnUserPreferenceClose;

    /// <summary>
    /// Parameterless shape used to queue HideSurveyNotification on the window's dispatcher.
    /// </summary>
    private delegate void CloseWindowDelegate();

    /// <summary>
    /// Constructor
    /// </summary>
    public UserPreferences()
      : base("Preferences.htm")
    {
      InitializeComponent();

      // Watches every application setting change so the survey button can be hidden when its URL
      // is cleared.
      Settings.Default.SettingChanging += new System.Configuration.SettingChangingEventHandler(Default_SettingChanging);

      // Find the border color when it's disabled
      ProxyAddressTextBox.IsEnabled = false;
      m_DefaultDisabledBorderBrush = ProxyAddressTextBox.BorderBrush;

      // Find the border color when it's enabled
      ProxyAddressTextBox.IsEnabled = true;
      m_DefaultBorderBrush = ProxyAddressTextBox.BorderBrush;
    }

    /// <summary>
    /// Close button event handler
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Close();
    }

    /// <summary>
    /// CancelButton click event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Close();
    }

    /// <summary>
    /// Window Elements event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
    {
      DragMove();
    }

    /// <summary>
    /// Loads the Widow elements.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    void UserPreferences_Loaded(object objSender, RoutedEventArgs objEventArgs)
    {
      // Save and Restore Defaults call this handler again with null arguments, so the flag keeps
      // the usage entry to one per window.
      if( !m_bWindowLoadedLogged )
      {
        FeatureUsageLog.LogFeatureUsage("SELRITIA.UserPreferences");
        m_bWindowLoadedLogged = true;
      }

      try
      {
        //Load the current values in the user preferences.
        if (Preferences.TempUnit == Resource.CelsiusTempUnit)
        {
          TempCelsiusRadioButton.IsChecked = true;
          TempFahrenheitRadioButton.IsChecked = false;
        }
        else if (Preferences.TempUnit == Resource.FahrenheitTempUnit)
        {
          TempCelsiusRadioButton.IsChecked = false;
          TempFahrenheitRadioButton.IsChecked = true;
        }

        if (Preferences.WarningsEnabled == true)
        {
          WarningMessagesEnableRadioButton.IsChecked = true;
          WarningMessagesDisableRadioButton.IsChecked = false;
        }
        else
        {
          WarningMessagesEnableRadioButton.IsChecked = false;
          WarningMessagesDisableRadioButton.IsChecked = true;
        }

        // The proxy checkbox is two-state in the markup, so the stored flag maps directly onto it.
        ProxyInternetConnectionCheckbox.IsChecked = Preferences.ProxyEnabled;
        // Setting Text raises ProxyAddressTextBox_TextChanged, which writes the same value back
        // into Preferences.
        ProxyAddressTextBox.Text = Preferences.ProxyUrl;

        // Make sure the textbox is currently enabled or not, no matter what the user saved previously
        if (Preferences.ProxyEnabled)
        {
          ProxyAddressTextBox.IsEnabled = true;
        }
        else
        {
          ProxyAddressTextBox.IsEnabled = false;
        }

        if (Preferences.UpgradeNotificationsEnabled)
        {
          UpdateNotificationEnableRadioButton.IsChecked = true;
          UpdateNotificationDisableRadioButton.IsChecked = false;
        }
        else
        {
          UpdateNotificationEnableRadioButton.IsChecked = false;
          UpdateNotificationDisableRadioButton.IsChecked = true;
        }
        if (Preferences.SurveyNotificationsEnabled)
        {
          SurveyNotificationEnableRadioButton.IsChecked = true;
          SurveyNotificationDisableRadioButton.IsChecked = false;
        }
        else
        {
          SurveyNotificationEnableRadioButton.IsChecked = false;
          SurveyNotificationDisableRadioButton.IsChecked = true;
        }
        // The button is shown only while a survey URL is set. Hidden keeps its layout space,
        // unlike Collapsed.
        if( (!String.IsNullOrEmpty(Settings.Default.SurveyAvailableUrl))  )
        {
          TakeSurveyNowButton.Visibility = System.Windows.Visibility.Visible;
        }
        else
        {
          TakeSurveyNowButton.Visibility = System.Windows.Visibility.Hidden;
        }
      }
      catch (Exception ex)
      {
        // A load failure is both logged and shown, but the window stays open with whatever
        // controls were already set.
        LoggerProxy.LogException(Resource.Error, ex);
        ErrorWindow errWindow = new ErrorWindow(Resource.ErrorUserPreferences, ex);
        errWindow.ShowDialog();
      }
      // Runs even when loading failed, so the update notification section and its Check Now button
      // are never shown.
      stplSecondColumn.Children.Remove(stackpanel_Updates);
    }

    /// <summary>
    /// Save button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void SavePreferencesButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      LogFeatureUsage("SELRITIA.UserPreferences.SavePreferences");

      try
      {
        using (new WaitCursor())
        {
          // Saving first and then reloading makes the controls show exactly what was persisted.
          Preferences.SavePreferences();
          UserPreferences_Loaded(null, null);
          // OnTempUnitChange needs a subscriber; without one the call throws and the catch below
          // reports it.
          OnTempUnitChange(); // always need to send temp unit changed event. the change may also be in disguise..
        }

      }
      catch (Exception ex)
      {
        LoggerProxy.LogException(Resource.Error, ex);
        ErrorWindow errWindow = new ErrorWindow("The preferences could not be saved.", ex);
        errWindow.ShowDialog();
      }
    }

    /// <summary>
    /// TempFahrenheit Radio button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void TempFahrenheitRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      // The store is updated first; both radio buttons are then set explicitly, in addition to
      // their shared GroupName.
      Preferences.TempUnit = Resource.FahrenheitTempUnit;
      TempFahrenheitRadioButton.IsChecked = true;
      TempCelsiusRadioButton.IsChecked = false;
    }

    /// <summary>
    /// Temp Celsius Radio button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void TempCelsiusRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Preferences.TempUnit = Resource.CelsiusTempUnit;
      TempFahrenheitRadioButton.IsChecked = false;
      TempCelsiusRadioButton.IsChecked = true;
    }

    /// <summary>
    /// Warnings Radio button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void WarningMessagesEnableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      // Like the other option handlers, this only changes the pending value; nothing is saved
      // until Save or the close prompt.
      Preferences.WarningsEnabled = true;
    }

    /// <summary>
    /// Warnings Message Disable button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void WarningMessagesDisableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Preferences.WarningsEnabled = false;
    }

    /// <summary>
    /// Internet connection via proxy checkbox event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void ProxyInternetConnectionCheckbox_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      // IsChecked is never null for this two-state checkbox, so reading Value is sufficient.
      Preferences.ProxyEnabled = ProxyInternetConnectionCheckbox.IsChecked.Value;

      // The box is only editable while a proxy is in use; the stored URL is kept either way.
      if (ProxyInternetConnectionCheckbox.IsChecked.Value)
      {
        ProxyAddressTextBox.IsEnabled = true;
      }
      else
      {
        ProxyAddressTextBox.IsEnabled = false;
      }

    }

    /// <summary>
    /// Update Notification button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void UpdateNotificationEnableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Preferences.UpgradeNotificationsEnabled = true;
    }

    /// <summary>
    // Update Notification Disable button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void UpdateNotificationDisableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Preferences.UpgradeNotificationsEnabled = false;
    }

    /// <summary>
    // Survey Notification button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void SurveyNotificationEnableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Preferences.SurveyNotificationsEnabled = true;
    }

    /// <summary>
    // Update survey disable button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void SurveyNotificationDisableRadioButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      Preferences.SurveyNotificationsEnabled = false;
    }

    /// <summary>
    /// Restore Defaults button event handler.
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void RestoreDefaultButton_Click(object objSender, RoutedEventArgs objEventArgs)
    {
      LogFeatureUsage("SELRITIA.UserPreferences.RestorePreferences");

      try
      {
        using (new WaitCursor())
        {
          // Defaults are saved at once, so Restore Defaults takes effect without pressing Save,
          // and a later close prompt finds nothing pending.
          Preferences.RestorePreferences();
          Preferences.SavePreferences();
          // Reloading shows the restored defaults in the controls before the temperature event
          // fires.
          UserPreferences_Loaded(null, null);
          OnTempUnitChange(); //always need to send temp unit changed event. the change may also be in disguise...
        }
      }
      catch (Exception ex)
      {
        LoggerProxy.LogException(Resource.Error, ex);
      }
    }

    /// <summary>
    /// Client closed window
    /// </summary>
    /// <param name="objSender"> Source for this close event.</param>
    /// <param name="objEventArgs"> Close event arguments.</param>
    private void UserPreferencesWindow_Closing(object objSender, System.ComponentModel.CancelEventArgs objEventArgs)
    {
      // Raises the close event without a null check, so a subscriber must be attached.
      OnUserPreferenceClose();
    }


    /// <summary>
    /// Event handler that clears the survey urls
    /// </summary>
    /// <param name="sender"> Survey URL setting</param>
    /// <param name="e"> Event handler object</param>
    void Default_SettingChanging(object sender, System.Configuration.SettingChangingEventArgs e)
    {
      // The setting name is compared ignoring case. Only a clearing of the survey URL matters;
      // every other setting change is ignored.
      if (string.Compare(e.SettingName, "SurveyAvailableUrl", true) == 0 && String.IsNullOrEmpty(e.NewValue.ToString()))
      {
        // The setting may change on any thread, so the hide is queued on this window's dispatcher
        // rather than done here.
        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new CloseWindowDelegate(HideSurveyNotification));
      }
    }

    /// <summary>
    /// Depending on the bool, set the border to use the valid or invalid style
    /// </summary>
    /// <param name="bState">The state we want to set the textbox's style to</param>
    void SetProxyValidState(bool bState)
    {
      // Valid text restores the brush captured for the box's current enabled state, so
      // SetProxyValidState must run after IsEnabled is set.
      if (bState == true)
      {
        // If it's valid, check to see if it's enabled/disabled, and set the color to normal or gray
        if (ProxyAddressTextBox.IsEnabled == true)
        {
          ProxyAddressTextBox.BorderBrush = this.m_DefaultBorderBrush;
        }
        else
        {
          ProxyAddressTextBox.BorderBrush = this.m_DefaultDisabledBorderBrush;
        }
      }
      else
      {
        // Otherwise, always change it to red
        ProxyAddressTextBox.BorderBrush = Brushes.Red;
      }
    }

    /// <summary>
    /// Check the validation of the current text
    /// </summary>
    /// <returns>bool value indicating validation</returns>
    bool ValidateProxyText()
    {
      Regex regex = new Regex("^(http|https)://", RegexOptions.IgnoreCase);

      if (regex.IsMatch(ProxyAddressTextBox.Text))
      {
        // It's valid, so return it as such..
        SetProxyValidState(true);
        return true;
      }
      // It's invalid (an error message will be shown in the UserPreferences window)
      SetProxyValidState(false);
      // Selecting all the text lets the user retype it at once.
      ProxyAddressTextBox.SelectAll();
      return false;

    }

    private void TakeSurveyNowButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Logs the survey version and configuration URL before the survey URL is opened.
        LoggerProxy.LogDebugMessage("Taking survey now", "Version: " + Properties.Settings.Default.SurveyAvailableVersion + ", URL: " + Properties.Settings.Default.SurveyConfigurationUrl);
        // Starting a URL opens it with the system's default handler; a failure here skips
        // recording the version and goes to the catch.
        Process.Start(Properties.Settings.Default.SurveyAvailableUrl);
        // Recording the taken version and saving it persists it along with any other pending
        // preference edits.
        Preferences.PreviousSurveyVersion = SELRITIA2.Settings.SurveyAvailableVersion;
        Preferences.SavePreferences();
      }
      catch (Exception ex)
      {
        ErrorWindow errWindow = new ErrorWindow("The survey has been inactivated.", "");
        errWindow.ShowDialog();
        LoggerProxy.LogException("The survey has been inactivated", ex);
      }
      finally
      {
        // Runs on success and failure alike, so the survey is offered only once. Clearing the URL
        // also triggers Default_SettingChanging, which queues a second hide.
        HideSurveyNotification();
        Settings.Default.SurveyAvailableUrl = "";
        Settings.Default.SurveyAvailableVersion = 0.0;
        Settings.Default.Save();
      }
    }

    private void HideSurveyNotification()
    {
      TakeSurveyNowButton.Visibility = System.Windows.Visibility.Hidden;
    }

    /// <summary>
    /// Check if any changes are there that are not saved by the Preferences class and prompt user.
    /// </summary>
    private void CheckForPendingChanges()
    {
      // Only edits still pending in Preferences cause the prompt; Save and Restore Defaults leave
      // none.
      if (Preferences.IsDirty() == true)
      {
        TwoButtonMessage oTBM = new TwoButtonMessage("Would you like to apply or discard pending changes before closing?", "Apply",
          "Discard");
        oTBM.Owner = this;
        oTBM.ShowDialog();
        // Apply saves, logs and raises the temperature event just as Save does; Discard resets the
        // pending edits. Any other result leaves them pending.
        if (oTBM.DialogResult == TwoButtonState.LeftButtonClicked)
        {
          Preferences.SavePreferences();
          LogFeatureUsage("SELRITIA.UserPreferences.SavePreferences");
          OnTempUnitChange();
        }
        else if (oTBM.DialogResult == TwoButtonState.RightButtonClicked)
        {
          Preferences.Reset();
        }
      }
    }

    private void ProxyAddressTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Runs on every keystroke, and also when UserPreferences_Loaded sets Text, so the store
      // always holds the box's current text.
      Preferences.ProxyUrl = ProxyAddressTextBox.Text;
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // Cancel and the X button both call Close, so both paths reach the pending-changes prompt
      // here, after the base class has handled closing.
      base.OnClosing(e);
      CheckForPendingChanges();
    }

    protected override void OnClosed(EventArgs e)
    {
      Settings.Default.SettingChanging -= new System.Configuration.SettingChangingEventHandler(Default_SettingChanging);
      base.OnClosed(e);
    }
  }
}
