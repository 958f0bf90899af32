namespace Intel.SELRITIA.UI.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Intel.SELRITIA.Logging;

    /// <summary>
    /// Interaction logic for AltRebootWindow.xaml
    /// </summary>
    public partial class AltRebootWindow : Window
    {
        ///<summary>
        /// Flag to denote if a reboot is required following the closing of this dialog
        /// </summary>
        private bool m_bReboot;
        ///<summary>
        /// Flag to denote if we are cancelling this dialog (i.e.: Restore then Cancel in palette(s)
        /// </summary>
        private bool m_bCancelReboot;

        /// <summary>
        /// Gets a value indicating whether or not the reboot should be canceled
        /// </summary>
        public bool CancelReboot
        {
            get { return m_bCancelReboot; }
        }

        /// <summary>
        /// Gets a value indicating whether or not RestartButton was pressed upon closing of this dialog
        /// Use this to decide whether calling ShutdownManager.RestartSystem upon dialog closing or not
        /// </summary>
        public bool RebootSelected { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public AltRebootWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Auxiliary constructor
        /// </summary>
        /// <param name="Reboot">True if restart is required after this dialog closes</param>
        /// <param name="bDisableCancel">True if the Cancel button is to be disabled by default</param>
        public AltRebootWindow(bool Reboot, bool bDisableCancel) : this()
        {
            m_bReboot = Reboot;
            RebootSelected = false;
            m_bCancelReboot = false;

            // Only the button and prompt text differ. RebootSelected reports the choice, and the
            // caller decides whether to restart.
            if (m_bReboot)
            {
                RestartButton.Content = "Apply & Restart";
                labelInstructions.Content = "Apply changes?";
            }
            else
            {
                RestartButton.Content = "Apply & Close";
                labelInstructions.Content = "Apply changes.";
            }

            CancelButton.IsEnabled = !bDisableCancel;
        }

        private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Cancel and Alt+F4 both set CancelReboot. Exit & Discard sets neither flag, so the
            // caller can tell discarding apart from cancelling.
            m_bCancelReboot = true;
            Close();
        }

        private void ExitDiscard_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }

        private void Restart_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            RebootSelected = true;
            Close();
        }

        /// <summary>
        /// Function that will allow the user to drag the Reboot window around the screen
        /// </summary>
        /// <param name="objSender">The sending object.</param>
        /// <param name="objEventArgs">The routed event arguments.</param>
        private void ChoosePresetFace_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            // DragMove throws InvalidOperationException unless the primary button is down, for
            // example on a right click. That case is only logged.
            try
            {
                // Begin dragging the window
                DragMove();
            }
            catch (InvalidOperationException ex)
            {
                LoggingManager.Post(AlertType.Debug, "None primary mouse button pressed", ex);
            }
        }

        /// <summary>
        /// Handle key down event
        /// </summary>
        /// <param name="objSender">The sending object.</param>
        /// <param name="objEventArgs">The routed event data</param>
        private void Window_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            // With WindowStyle None the Alt+F4 key press arrives as a SystemKey. It is treated as
            // Cancel rather than Exit & Discard.
            if (objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                if (CancelButton.IsEnabled)
                {
                    m_bCancelReboot = true;
                    Close();
                }
                else
                {
                    objEventArgs.Handled = true;
                }
            }
        }
    }
}
