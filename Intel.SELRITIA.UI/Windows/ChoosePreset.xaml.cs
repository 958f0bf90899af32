/*
 * Shows a window where the user picks one of three tuning presets and reports the choice through
 * SelectedPreset after the window closes. Clicking a radio button enables OK, and OK maps the
 * checked button to 1, 2 or 3. Cancel, Alt+F4, or OK with nothing checked all leave -1. Pressing
 * the mouse on the window face drags it.
 */
namespace Intel.SELRITIA.UI.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using Intel.SELRITIA.Logging;

    /// <summary>
    ///     This window allows the a user to choose between the different tuning presets
    /// </summary>
    public partial class ChoosePreset : Window
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChoosePreset" /> class.
        /// </summary>
        public ChoosePreset()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the selected preset.
        /// </summary>
        public int SelectedPreset { get; set; }

        #endregion

        #region Methods

        private void ChoosePresetFace_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the primary mouse button is
                // down, so a right-click lands in the catch, is logged at debug level and is
                // otherwise ignored.
                this.DragMove();
            }
            catch (InvalidOperationException objException)
            {
                LoggingManager.Post(AlertType.Debug, "None primary mouse button pressed", objException);
            }
        }

        /// <summary>
        /// The radio buttons are tested in order 1 to 3 and the first checked one wins; with none
        /// checked the result is -1, the same value Cancel sets.
        /// </summary>
        private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            if (this.RadioButton1.IsChecked == true)
            {
                this.SelectedPreset = 1;
            }
            else if (this.RadioButton2.IsChecked == true)
            {
                this.SelectedPreset = 2;
            }
            else if (this.RadioButton3.IsChecked == true)
            {
                this.SelectedPreset = 3;
            }
            else
            {
                this.SelectedPreset = -1;
            }

            this.Close();
        }

        private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            this.SelectedPreset = -1;
            this.Close();
        }

        private void RadioButton1_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // All three radio handlers enable OK, and no shown code disables it again.
            this.OKButton.IsEnabled = true;
        }

        private void RadioButton2_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            this.OKButton.IsEnabled = true;
        }

        private void RadioButton3_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            this.OKButton.IsEnabled = true;
        }

        /// <summary>
        /// With Alt held, WPF reports Key as Key.System and puts the real key in SystemKey, which
        /// is why SystemKey is compared.
        /// </summary>
        private void Choose_Preset_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            // Standard close operation (alt-F4)
            if (objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                LoggingManager.Post(AlertType.Information, "Choose_Preset_KeyDown", "F4 pressed");
                this.SelectedPreset = -1;
                this.Close();
            }
        }

        #endregion
    }
}
