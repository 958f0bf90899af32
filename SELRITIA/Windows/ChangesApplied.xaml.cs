/*
 * Borderless, transparent dialog with a fixed "changes applied" message. Its three background
 * rectangles send mouse presses to one handler that drags the window. The OK button is also the
 * default button, so Enter triggers it, and it closes the window. No state is kept and nothing is
 * handed back to the caller except the window closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for the "changes applied"
    /// window
    /// </summary>
    public partial class ChangesApplied : Window
    {
        //--------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        public ChangesApplied()
        {
            // Create the component graph
            this.InitializeComponent();
        }

        //--------------------------------------------------
        /// <summary>
        /// Allow moving the window around
        /// </summary>
        /// <param name="objSender">Event sender</param>
        /// <param name="objEventArgs">Event argument</param>
        private void ChoosePresetFace_MouseDown(
            object objSender, 
            MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove works only while the left button is down; a right or middle press on
                // the background throws InvalidOperationException, which is caught and logged so
                // the click does nothing.
                this.DragMove();
            }
            catch (InvalidOperationException exception)
            {
                LoggerProxy.LogWarnException("None primary mouse button pressed", exception);
            }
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
            // No DialogResult is set, so a caller that used ShowDialog gets false back.
            this.Close();
        }
    }
}
