/*
 * Base window class that fixes the window size, logs a feature-usage entry each time a window
 * loads, and provides shared keyboard and button handlers for F1 help, Alt+F4 and closing. Help
 * opens a compiled help file from the application folder at the section named by
 * HelpFileSectionName, or reports that the file is missing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Windows
{
	public class WindowBase : Window
	{
		#region Variables
		protected bool m_bWindowLoadedLogged = false;

		public string HelpFileSectionName { get; set; }

		/// <summary>
		/// Alpha 165 of 255 makes the gray partly transparent, while the blue is opaque.
		/// </summary>
		protected static SolidColorBrush INTEL_GRAY = new SolidColorBrush(Color.FromArgb(165, 6, 8, 8));

		protected static SolidColorBrush INTEL_BLUE = new SolidColorBrush(Color.FromArgb(255, 7, 95, 167));
		#endregion Variables

		#region Methods
		public WindowBase()
		{
			this.ResizeMode = ResizeMode.NoResize;

			// Every window derived from this class logs "SELRITIA." plus its Title once it has loaded.
			this.Loaded += new RoutedEventHandler(WindowBase_Loaded);
		}

		#region Initialization

		#endregion Initialization

		#region Logging
		/// <summary>
		/// Logs only when m_bWindowLoadedLogged is true; it starts false and this class never sets
		/// it.
		/// </summary>
		protected void LogFeatureUsage(string strFeatureName)
		{
			if (m_bWindowLoadedLogged)
			{
                FeatureUsageLog.LogFeatureUsage(strFeatureName);
			}
		}

		private void WindowBase_Loaded(object sender, RoutedEventArgs e)
		{
			// A window titled Settings logs "SELRITIA.Settings".
			FeatureUsageLog.LogFeatureUsage("SELRITIA." + Title);
		}
		#endregion Logging

		#region Events
		internal void KeyUpEventHandler(object objSender, System.Windows.Input.KeyEventArgs objEventArgs)
		{
			switch (objEventArgs.Key)
			{
				case System.Windows.Input.Key.F1:
					ShowHelpScreen(HelpFileSectionName);
					break;
			} //switch
		}

		internal void KeyDownEventHandler(object objSender, System.Windows.Input.KeyEventArgs objEventArgs)
		{
			// Alt turns F4 into a system key, so SystemKey is checked; the exact match on
			// Modifiers means Ctrl+Alt+F4 does not close the window.
			if (objEventArgs.SystemKey == System.Windows.Input.Key.F4 && Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt)
			{
				this.Close();
			}
		}

		internal void ShowHelpScreenEventHandler(object objSender, RoutedEventArgs objEventArgs)
		{
			ShowHelpScreen(HelpFileSectionName);
		}

		internal void CloseButtonEventHandler(object objSender, RoutedEventArgs objEventArgs)
		{
			this.Close();
		}
		#endregion Events

		private void ShowHelpScreen(string strPage)
		{
			string fileName = AppDomain.CurrentDomain.BaseDirectory + "Intel_(R)_Desktop_Control_Center.chm";
			// A missing file gives a logged warning and a modal error window instead of a help
			// call.
			if (!System.IO.File.Exists(fileName))
			{
				Logging.LoggingManager.Post(Logging.AlertType.Warning, "Help file not found", "The 'Intel_(R)_Desktop_Control_Center.chm' file could not be found");

				ErrorWindow errorWindow = new ErrorWindow("Help file not found", "The 'Intel_(R)_Desktop_Control_Center.chm' file could not be found");
				errorWindow.ShowDialog();
			}
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, fileName, strPage);
            }
			return;
		}
		#endregion Methods
	} //class
} //namespace
