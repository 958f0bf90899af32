/*
 * Code-behind for an alert window whose OK button closes it; a left-button handler lets the user
 * drag the window by calling DragMove.
 */
using System.Windows;
using System.Windows.Input;

using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Windows
{
    public partial class AutoTuneAlert : SELRITIAWindow
    {
        /// <summary>
        /// InitializeComponent loads the XAML, creating OKButton and wiring its Click to
        /// OKButton_Click.
        /// </summary>
        public AutoTuneAlert ()
        {
            InitializeComponent();
        }
        #region Drag Handlers
        private void Window_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                this.DragMove();
            }
            catch (System.InvalidOperationException invalidOperationException)
            {
                // We get an exception on the MouseDown if the user does not press the primary button
                //  Log to the file and ignore it
                LoggerProxy.LogWarnException("None primary mouse button pressed", invalidOperationException);
            }
        }
        private void OKButton_Click ( object objSender, RoutedEventArgs objEventArgs )
        {
            // Close the dialog without implementing any other changes
            Close();
        }
        #endregion
    }
}
