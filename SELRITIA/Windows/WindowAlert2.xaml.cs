/*
 * Warning dialog whose label text comes from the markup as a format string with one {0} slot for
 * the tuning mode. The constructors fill that slot with "manual" or "auto", or replace the whole
 * text with a caller's message. OK sets a true dialog result and closes the window.
 * SetDontShowMeMessage shows or hides the checkbox and its caption together.
 */
using System.Windows;
using System.Windows.Controls;

using Intel.SELRITIA.Components;
using Intel.SELRITIA.Logging;

using Intel.SELRITIA.Utilities;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for the WIndowAlert.xaml.
    /// This loosely is a MessageBox created in WPF,
    /// so that we can do a nicer rendering of it
    /// according to the UI (and maybe with some
    /// future hints).
    /// </summary>
    public partial class WindowAlert2 : Window
    {
        //--------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        public WindowAlert2()
        {
            // Create the component graph
            this.InitializeComponent();
            
            // Put the tuning mode into the alert message
            AlertMessage.Content = string.Format(AlertMessage.Content.ToString(), "manual");
            
        }

        /// <summary>
        /// Constructs the window alert with auto tuning parameter.
        /// </summary>
        /// <param name="bAutoTuning">if set to <c>true</c> [b auto tuning].</param>
        public WindowAlert2(bool bAutoTuning) 
        {
            // Create the component graph
            this.InitializeComponent();

            // Put the tuning mode into the alert message
            if (bAutoTuning)
            {
                // The markup text keeps its {0} only until the first Format call, so each
                // constructor formats it exactly once.
                AlertMessage.Content = string.Format(AlertMessage.Content.ToString(), "auto");
            }
            else
            {
                AlertMessage.Content = string.Format(AlertMessage.Content.ToString(), "manual");
            }

        }

        /// <summary>
        /// Constructs the window alert with alert Message parameter
        /// </summary>
        /// <param name="strAlertMessage">Message to show</param>
        public WindowAlert2(string strAlertMessage)
        {
            // Create the component graph
            this.InitializeComponent();
            // The caller's message is shown as given, braces included; a null message throws.
            AlertMessage.Content = strAlertMessage.ToString();
        }


        //--------------------------------------------------
        /// <summary>
        /// Event sent when the "OKButton" button is pressed
        /// </summary>
        /// <param name="objSender">Event sender</param>
        /// <param name="objEventArgs">Event arguments</param>
        private void OKButton_Click(
            object objSender,
            RoutedEventArgs objEventArgs)
        {
            // A true DialogResult makes ShowDialog return true; setting it on a window opened with
            // Show instead throws InvalidOperationException.
            this.DialogResult = true;
            this.Close();
        }
        
        /// <summary>
        /// Sets the don't show me message.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        public void SetDontShowMeMessage(bool flag)
        { 
            // Hidden, rather than Collapsed, keeps the space of both controls, so the layout does
            // not shift when the option is switched off.
            if(flag)
            {
                this.ChkWarningMessage.Visibility =Visibility.Visible;
                this.DontShowMeMessage.Visibility = Visibility.Visible;
            }
            else
            {
                this.ChkWarningMessage.Visibility = Visibility.Hidden;
                this.DontShowMeMessage.Visibility = Visibility.Hidden;
            }
        } 

    }
}
