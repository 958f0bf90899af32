/*
 * Asks the user to confirm stopping auto tuning. The caller shows it modally and reads
 * StopAutoTuning once it closes: Stop sets true, Cancel sets false, and a new window closed any
 * other way leaves the default false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Interaction logic for AutoTuneStopConfirmWindow.xaml
    /// </summary>
    public partial class AutoTuneStopConfirmWindow : WindowBase
    {
        public Boolean StopAutoTuning { get; set; }

        public AutoTuneStopConfirmWindow()
        {
            InitializeComponent();
        }
        # region Event handlers
        /// <summary>
        /// DragMove throws InvalidOperationException when the primary button is not down, so the
        /// exception is logged at debug level and the click is otherwise ignored.
        /// </summary>
        private void Window_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                DragMove();
            }
            catch (InvalidOperationException objException)
            {
                LoggingManager.Post(AlertType.ScheduledDebug, "None primary mouse button pressed", objException);
            }
        }

        private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            StopAutoTuning = false;
            Close();
        }

        private void StopButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            StopAutoTuning = true;
            Close();
        }

        #endregion
    }
}
