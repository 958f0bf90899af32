/*
 * Borderless dialog that reports a loaded preset; the numbered constructor fills the {0} slot in
 * the markup's message with the preset index. Dragging any of the background rectangles moves the
 * window, and OK closes it without setting a dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for the Load Preset window
    /// </summary>
    public partial class PresetLoaded : Window
    {
        //--------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        public PresetLoaded()
        {
            // Create the component graph
            this.InitializeComponent();
        }

        /// <summary>
        /// Constructor. Puts the given index of the preset to load in the
        /// correct place in the message.
        /// </summary>
        /// <param name="iPreset">Preset to be loaded</param>
        public PresetLoaded(int iPreset)
            :
            this()
        {
            // The label content must still be the unformatted markup string for this cast and
            // format to work. Example: iPreset 3 turns "Preset {0} has been loaded." into "Preset
            // 3 has been loaded."
            this.labelInstructions2.Content = string.Format((string)this.labelInstructions2.Content, iPreset);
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
                // DragMove throws InvalidOperationException unless the left button is down, so
                // right or middle clicks on the background are caught and only logged.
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
            this.Close();
        }
    }
}
