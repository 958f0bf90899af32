/*
 * Borderless confirmation dialog offering to apply changes, with or without a restart, to discard
 * them, or to cancel. Applying raises OnApply with the restart choice. Cancel and Alt+F4 set
 * CancelReboot, while Discard closes and leaves it false. Dragging any background rectangle moves
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Intel.SELRITIA.GenericParametersClient;
using Intel.SELRITIA.Windows;
using Microsoft.Win32;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Utilities;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for Reboot2.xaml
    /// </summary>
    public partial class Reboot2 : Window
    {
        private bool m_bReboot = false;
        private bool m_bCancelReboot = false;

        public event OnApplyValue OnApply;

        /// <summary>
        /// This is true only after Cancel or Alt+F4.
        /// </summary>
        public bool CancelReboot
        {
            get { return m_bCancelReboot; }
        }

        public Reboot2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reboot selects the button and instruction text and is later passed to OnApply.
        /// bDisableCancel greys out Cancel.
        /// </summary>
        public Reboot2(bool Reboot, bool bDisableCancel)
            : this()
        {
            m_bReboot = Reboot;
            m_bCancelReboot = false;
            if (m_bReboot)
            {
                this.RestartButton.Content = Resource.ApplyRestart;
                this.labelInstructions.Content = Resource.ChangeRestart;
            }
            else
            {
                RestartButton.Content = Resource.ApplyClose;
                labelInstructions.Content = Resource.ApplyChanges;
            }

            CancelButton.IsEnabled = !bDisableCancel;
        }

        #region Event interaction
        private void CancelButton_Click(Object objSender,
        RoutedEventArgs objEventArgs)
        {
            m_bCancelReboot = true;
            Close();
        }

        private void ExitDiscard_Click(object objSender,
        RoutedEventArgs objEventArgs)
        {
            Close();
        }
        private void Restart_Click(Object objSender,
        RoutedEventArgs objEventArgs)
        {
            // A handler must be attached before this click, since the event is raised without a
            // null check.
            OnApply(m_bReboot);
            Close();
        }

        private void ChoosePresetFace_MouseDown(object objSender,
        MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, and
                // that case is logged and ignored.
                DragMove();
            }
            catch (InvalidOperationException e)
            {
                Intel.SELRITIA.Logging.LoggerProxy.LogWarnException("None primary mouse button pressed", e);
            }
        }


        private void Window_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            // While Alt is held, WPF reports F4 in SystemKey rather than Key. Closing this way
            // counts as a cancel.
            if (objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                m_bCancelReboot = true;
                Close();
            }
        }

        #endregion
    }
}
