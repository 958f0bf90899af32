/*
 * Shows a borderless dialog in which the user picks one of three presets; after it closes, the
 * caller reads SelectedPreset. SelectedPreset is 1, 2 or 3 after OK, and -1 after Cancel, Escape
 * (the Cancel button is IsCancel) or Alt+F4. It stays 0 if the window closes some other way before
 * any choice is made.
 */
namespace Intel.SELRITIA.Windows
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using Intel.SELRITIA.CustomControls;
	using Intel.SELRITIA.Logging;
	using Intel.SELRITIA.Sensors;
	using Intel.SELRITIA.Delegation;
	using Intel.SELRITIA;
	using Intel.PerfTune.Public;
	using Intel.PerfTune.Client;

	/// <summary>
	/// Interaction logic for ChoosePreset.xaml
	/// </summary>

	public partial class ChoosePreset : Window
	{
        public ChoosePreset()
		{
			this.InitializeComponent();
		}

		#region Event handlers

		/// <summary>
		/// Handler to allow users to drag this window around the screen even its WindowsStyle attribute is set to None (no toolbar.)
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void ChoosePresetFace_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
		{
			try
			{
				// Lets the borderless window be moved by its background; DragMove throws
				// InvalidOperationException when the primary button is not down, for example on a
				// right click, and that case is only logged.
				this.DragMove();
			}
			catch ( System.InvalidOperationException objException ) 
			{ 
				LoggerProxy.LogWarnException("None primary mouse button pressed", objException);
			}
		}

		/// <summary>
		///  Handler for the OK button.  Sets a valid value for the Selected preset.
		/// Shuts the dialog and returns control to the calling module.
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
		{
			// SelectedPreset already holds the value set by the last radio button click; OK stays
			// disabled in the markup until one is clicked.
			this.Close();
		}

		/// <summary>
		/// Handler for the cancel button.  Sets preset to an invalid value.  Shuts the dialog and returns control to the calling module.
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs) 
		{
            SelectedPreset = -1;
            this.Close();
        }

		/// <summary>
		/// Handler for all RadioButton events
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void RadioButton1_Click(object objSender, RoutedEventArgs objEventArgs)
		{
            // Enables OK, which starts disabled, so OK can never close the dialog with
            // SelectedPreset still 0.
            this.OKButton.IsEnabled = true;
            SelectedPreset = 1;
		}

		/// <summary>
		/// Handler for all RadioButton events
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void RadioButton2_Click(object objSender, RoutedEventArgs objEventArgs)
		{
            this.OKButton.IsEnabled = true;
            SelectedPreset = 2;
		}

		/// <summary>
		/// Handler for all RadioButton events
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void RadioButton3_Click(object objSender, RoutedEventArgs objEventArgs)
		{
            this.OKButton.IsEnabled = true;
            SelectedPreset = 3;
		}

		/// <summary>
		/// Handler for all the keys pressed while on the dialog
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void Choose_Preset_KeyDown(object objSender, KeyEventArgs objEventArgs)
		{
			// With Alt held, WPF reports the key in SystemKey rather than Key, so Alt+F4 is caught
			// here and treated like Cancel.
			if ((objEventArgs.SystemKey == Key.F4) && ( Keyboard.Modifiers == ModifierKeys.Alt))
			{
				LoggerProxy.LogDebugMessage("Choose_Preset_KeyDown", "F4 pressed");
                SelectedPreset = -1;
                this.Close();
            }
		}
		#endregion Event handlers

        #region properties
        /// <summary>
        /// Stays 0 until a radio button click or a cancel path sets it.
        /// </summary>
        public int SelectedPreset { get; set; }

        #endregion properties
    }
}
