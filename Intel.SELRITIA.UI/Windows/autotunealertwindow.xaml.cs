/*
 * Shows an auto tune alert that can be dragged with the left mouse button and is closed by its OK
 * button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Windows
{
    public partial class AutoTuneAlertWindow : WindowBase
    {
        public AutoTuneAlertWindow() {
            InitializeComponent();
        }

        void Window_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down, so
                // that case is logged and ignored.
                DragMove();
            }
            catch (InvalidOperationException ex)
            {
                LoggingManager.Post(AlertType.Exception, "None primary mouse button pressed", ex);
            }
        }

        private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }
    }
}
