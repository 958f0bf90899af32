/*
 * Shows a warning before tuning settings are applied, filling the "{0}" slot in the label's
 * template with "manual" or "auto" or replacing the text outright. When OK is pressed it turns
 * warnings off if the box is checked, saves the preference and closes.
 */
using System;
using System.Windows;
using Intel.SELRITIA.GenericParametersClient;
using Intel.SELRITIA.Utilities;


namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for WindowAlert.xaml
    /// </summary>
    public partial class WindowAlert : Window
    {
        public WindowAlert()
        {
            InitializeComponent();
            // With no argument, the mode shown is "manual".
            AlertMessage.Content = String.Format(AlertMessage.Content.ToString(), "manual");
        }

        public WindowAlert(bool bAutoTuning)
        {
            InitializeComponent();
            if (bAutoTuning)
                AlertMessage.Content = String.Format(AlertMessage.Content.ToString(), "auto");
            else
                AlertMessage.Content = String.Format(AlertMessage.Content.ToString(), "manual");
        }

        public WindowAlert(string strAlertMessage)
        {
            InitializeComponent();
            // The given message replaces the whole template, so no tuning mode is filled in.
            AlertMessage.Content = strAlertMessage.ToString();
        }

        private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Persist the preferences
            Preferences.WarningsEnabled = !ChkWarningMessage.IsChecked.Value;
            Preferences.SavePreferences();
            // Setting DialogResult is valid only when the window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        public void SetDontShowMeMessage(bool flag)
        {
            if (flag)
            {
                ChkWarningMessage.Visibility = Visibility.Visible;
                DontShowMeMessage.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the row's space. The unchecked box is still read on OK, so warnings
                // stay enabled.
                ChkWarningMessage.Visibility = Visibility.Hidden;
                DontShowMeMessage.Visibility = Visibility.Hidden;
            }
        }

    }
}
