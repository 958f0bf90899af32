using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.Tuning;

namespace Intel.SELRITIA.UI.Windows
{
	/// <summary>
	/// Provides the window that asks the user if he/she wants to restart (and
	/// restarts the computer) or not.
	/// </summary>
	public partial class RebootWindow : Window
	{
		#region ClassFunctions
		/// <summary>
		/// Default constructor.  Initialized the window (component).
		/// </summary>
		public RebootWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Constructor with string argument
		/// </summary>
		/// <param name="strLabelInstructions">Instructions of this text window</param>
		public RebootWindow(string strLabelInstructions)
			: this()
		{
			this.labelInstructions.Text = strLabelInstructions;
		}
		#endregion ClassFunctions

		#region EventHandler
		/// <summary>
		/// When you click your left mouse button in any place of the window, it
		/// allows you to drag and move this window.
		/// </summary>
		/// <param name="objSender">Information of Control</param>
		/// <param name="objEventArgs">Information of Event</param>
		private void ChoosePresetFace_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
		{
			//the window may still think it's being draged after the button was release a second before. This sometimes results in this exception being thrown.
			try
			{
				// DragMove throws InvalidOperationException when the primary button is not
				// pressed. That is logged rather than allowed to crash the window.
				this.DragMove();
			}
			catch (System.InvalidOperationException ex)
			{
				LoggingManager.Post(AlertType.Error, "No primary mouse button pressed", ex);
			}
		}

		/// <summary>
		/// Handles the Restart button click
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void Restart_Click(object objSender, RoutedEventArgs objEventArgs)
		{
			// Built only for the log message below. With a BaseDirectory of C:\App\ and a
			// FriendlyName of App.exe, the text is C:\App\SELRITIALauncher "C:\App\App.exe".
			string strRunOnceExecute = string.Format("{0}SELRITIALauncher \"{0}{1}\"", AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
			
			// The feature usage log is written before the reboot request, because the application
			// shuts down right after it.
			FeatureUsageLog.WriteFeatureUsageLog(Settings.Default.FeatureUseLogFileName);

			LoggingManager.Post(AlertType.Information, "RunOnce Configuration Strings", "Application Name: " + Assembly.GetExecutingAssembly().GetName().Name.ToString() + " Executable Path: " + strRunOnceExecute);

			try
			{
				// The tuning manager comes from the resource lookup. A missing resource gives null
				// here instead of an exception.
				ITuningManager observableTuning = this.TryFindResource("observableTuning") as ITuningManager;
				if (observableTuning == null)
				{
					throw new NullReferenceException("No tuning manager is present to initiate reboot.");
				}
				else
				{
					observableTuning.Reboot();
				}
			}
			catch (Exception exc)
			{
				// Any failure, including a missing tuning manager, is logged and shown to the user.
				// The application keeps running so the user can restart manually.
				LoggingManager.Post(AlertType.Error, "Reboot exception thrown", exc);
				new ErrorWindow("The computer could not be restarted. Please restart it manually.", exc) { Owner = this }.ShowDialog();
				return;
			}

			// Shutdown runs only after Reboot succeeded.
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Handles the Restart Later button click
		/// </summary>
		/// <param name="objSender"></param>
		/// <param name="objEventArgs"></param>
		private void RestartLater_Click(object objSender, RoutedEventArgs objEventArgs)
		{
			this.Close();
		}
		#endregion EventHandler
	}
}
