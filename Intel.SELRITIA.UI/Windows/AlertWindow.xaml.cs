/*
 * Shows a dialog whose message is either the XAML message text with "auto" or "manual" filled in,
 * or a string the caller passes in. Every constructor shows the "don't show again" checkbox, and
 * clicking OK stores its state in Preferences. The preferences are then saved and the dialog
 * closes with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Intel.SELRITIA.Preferences;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// A warning window that lets the user turn off further warnings.
    /// </summary>
    public partial class AlertWindow : Window
    {
        #region Properties

        /// <summary>
        /// The getter reads only the checkbox's visibility, and the setter always changes both
        /// elements together. Setting false uses Hidden rather than Collapsed, so the layout keeps
        /// their space.
        /// </summary>
        public bool ShowWarning
        {
            get
            {
                return (System.Windows.Visibility.Visible == ChkWarningMessage.Visibility);
            }
            set
            {
                if (value)
                {
                    ChkWarningMessage.Visibility = System.Windows.Visibility.Visible;
                    DontShowMeMessage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    ChkWarningMessage.Visibility = System.Windows.Visibility.Hidden;
                    DontShowMeMessage.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        #endregion
        
        #region Construtors

        public AlertWindow()
        {
            InitializeComponent();
            this.ShowWarning = true;
            // The XAML content serves as a format string, so any {0} in it becomes "manual".
            this.AlertMessage.Content = String.Format(this.AlertMessage.Content.ToString(), "manual");
        }

        public AlertWindow(bool bAutoTuning)
        {
            InitializeComponent();
            this.ShowWarning = true;
            if (bAutoTuning==true)
            {
                this.AlertMessage.Content = String.Format(this.AlertMessage.Content.ToString(), "auto");
            }
            else
            {
                this.AlertMessage.Content = String.Format(this.AlertMessage.Content.ToString(), "manual");
            }
        }

        public AlertWindow(string strAlertMessage)
        {
            InitializeComponent();
            this.ShowWarning = true;
            this.AlertMessage.Content = strAlertMessage;
        }

        #endregion

        #region Events

        private void OKButton_Click(Object objSender, RoutedEventArgs objEventArgs)
        {
            if (ShowWarning)
            {
                // A checked box turns warnings off; an unchecked one turns them back on.
                Preferences.Preferences.WarningsEnabled = ChkWarningMessage.IsChecked.Value ? false : true;
            }
            Preferences.Preferences.SavePreferences();

            // Setting DialogResult makes ShowDialog return true, but WPF allows this only on a
            // window opened with ShowDialog.
            Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = true;
            }));
            Close();
        }
        #endregion
    }
}
