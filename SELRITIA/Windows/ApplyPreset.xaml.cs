/*
 * Asks the user to confirm applying a numbered preset in a borderless, fixed-size window, and
 * records the answer. The caller builds it with the preset number, shows it, and reads OkPressed
 * after it closes. The OK and Cancel handlers set that flag first and then close the window.
 * Pressing a mouse button on any background rectangle drags the window, since it has no title bar.
 */
using System.Windows;
using System.Windows.Input;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for ApplyPreset.xaml
    /// </summary>
    public partial class ApplyPreset : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ApplyPreset()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iPreset">Preset</param>
        public ApplyPreset(int iPreset)
            : this()
        {
            // The label's XAML content "Apply preset {0}?" is the format string, so this() must
            // load it first; iPreset 3 gives "Apply preset 3?".
            this.labelInstructions.Content = string.Format((string)this.labelInstructions.Content, iPreset);
        }

        /// <summary>
        /// Gets or sets the value indicating whether Ok button is pressed.
        /// </summary>
        public bool OkPressed { get; set; }

        // EVENT HANDLERS

        /// <summary>
        /// Event handler triggered by mouse moves and left mouse clicks from the user.  SFC only
        /// has resizable borders on the main window.  Once they are hidden, this is used to
        /// drag the window to another location on the display.
        /// </summary>
        /// <param name="objSender">Calling object</param>
        /// <param name="objEventArgs">Event arguments for MouseDown (not used)</param>
        private void ChoosePresetFace_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, so
                // other buttons are logged and ignored.
                this.DragMove();
            }
            catch (System.InvalidOperationException invalidOpExc)
            {
                LoggerProxy.LogWarnException("None primary mouse button pressed", invalidOpExc);
            }
        }

        /// <summary>
        /// Event handler triggered by user clicking on the Ok button.
        /// </summary>
        /// <param name="objSender">Calling object</param>
        /// <param name="objEventArgs">Event arguments for clicking on the Ok button (not used)</param>
        private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Set before Close so a caller reading the flag after the window closes sees true.
            this.OkPressed = true;
            this.Close();
        }

        /// <summary>
        /// Event handler triggered by user clicking on the Cancel button.
        /// </summary>
        /// <param name="objSender">Calling object</param>
        /// <param name="objEventArgs">Event arguments for clicking on the Cancel button (not used)</param>
        private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // IsCancel routes Escape here too; closing any other way leaves the default false.
            this.OkPressed = false;
            this.Close();
        }
    }
}
