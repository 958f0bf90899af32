using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.Logging;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Text;


namespace Intel.SELRITIA.UI.Windows
{
	public partial class AutoTuneMonitorWindow : WindowBase, IAutoTuneObserver
	{
		private object _Lock;

		/// <summary>
		/// Gets or sets the tuning manager that is used to communicate with the server.
		/// </summary>
		/// <value>The tuning manager.</value>
		private IAutoTuneManager TuningManager { get; set; }
		/// <summary>
		/// Gets or sets a flag indicating if auto tune session had been aborted
		/// </summary>
		/// <value><c>true</c> if user had aborted auto tune session; otherwise, <c>false</c>.</value>
		public bool WasAborted { get; set; }

		/// <summary>
		/// This holds the task-list count after the previous update. Log writing starts at index
		/// _PreviousTasks - 1, so the initial 1 makes the first write start at entry 0.
		/// </summary>
		private int _PreviousTasks = 1;

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoTuneMonitorWindow"/> class.
		/// </summary>
		public AutoTuneMonitorWindow()
		{
			InitializeComponent();
			_Lock = new object();
			this.WasAborted = false;
			this.prgAutoTuneStatus.Minimum = 0;
            // The large maximum gives fine steps for time-based progress. The percent label is
            // Value / Maximum * 100.
            this.prgAutoTuneStatus.Maximum = 10000000;
			this.prgAutoTuneStatus.Value = 0;
		}

		#region Event handlers
		/// <summary>
		/// Called when the load completes. Extract the tuning manager instance and finish the window initialization. Also,
		/// refresh the progress display.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void wndAutoTuneMonitor_Loaded(object sender, RoutedEventArgs e)
		{
			TuningManager = this.TryFindResource("observableTuning") as IAutoTuneManager;
			if(TuningManager == null) return;

			LoadMonitor();
			
			// Is there a tuning run already in progress?
			IAutoTuneStatus status = this.TuningManager.GetAutoTuneStatus();
			// With no session running there is nothing to follow, so the monitor removes the
			// restart shortcut and closes at once.
			if(!TuningManager.IsRunning)
			{
				this.WasAborted = false;
				CloseAutoTuneMonitor();
			}
			else if (null != status)
			{
				UpdateProgress(status);
				var workerThread = new BackgroundWorker();
				workerThread.DoWork += new DoWorkEventHandler(backgroundThread_DoWork);
				// Resume runs off the UI thread. Its status callbacks return through Notify, which
				// queues them to the dispatcher.
				workerThread.RunWorkerAsync();
			}
		}

		void backgroundThread_DoWork(object sender, DoWorkEventArgs e)
		{
			TuningManager.Resume(this);
		}

		/// <summary>
		/// Handles the MouseLeftButtonDown event of the wndAutoTuneMonitor control. This allows to drag the
		/// window around by clicking and holding on it.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void wndAutoTuneMonitor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// DragMove throws InvalidOperationException unless the left button is down; this
				// is logged and ignored.
				this.DragMove();
			}
			catch (InvalidOperationException ex)
			{
				LoggingManager.Post(AlertType.Info, "None primary mouse button pressed", ex);
			}
		}

		/// <summary>
		/// Handles the Click event of the StopTuningButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void StopTuningButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.TuningManager.IsRunning)
			{
				LoggingManager.Post(AlertType.Info, "StopTuningButton_Click", "Stop button pressed, showing confirmation dialog");

				AutoTuneStopConfirmWindow window = new AutoTuneStopConfirmWindow();
				window.ShowDialog();

				if (!window.StopAutoTuning)
				{
					LoggingManager.Post(AlertType.Info, "StopTuningButton_Click", "User does not want to stop auto tuning");
					return;
				}
				else
				{
					LoggingManager.Post(AlertType.Info, "StopTuningButton_Click", "User wants to stop auto tuning");
				}

				LoggingManager.Post(AlertType.Info, "StopTuningButton_Click", "Stopping auto tuning");
				LoggingManager.Post(AlertType.Info, "StopTuningButton_Click", "Currently auto tuning? " + TuningManager.IsRunning);

				// The button is disabled so Stop cannot be sent twice. The window stays open until
				// a later status reports the outcome.
				StopTuningButton.Content = "Stopping";
				StopTuningButton.IsEnabled = false;
				this.WasAborted = true;
				TuningManager.Stop();
			}
			else
			{
				CloseAutoTuneMonitor();
			}
		}
		#endregion

		private void CloseAutoTuneMonitor()
		{
			// The restart shortcut is removed before closing, so a finished or absent session is
			// not relaunched.
			TaskSchedulerHelper.RemoveAutoTuneShortcut();

			Close();
		}

		/// <summary>
		/// Captures Alt+F4 and stops the running auto tuning session.
		/// </summary>
		/// <param name="objSender">The source of the event.</param>
		/// <param name="objEventArgs">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
		private void AutoTuneMonitorWindow_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
			// While Alt is held, F4 arrives as SystemKey rather than Key. This stops tuning but
			// does not close the window itself.
			if (objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
			{
				StopTuningButton.IsEnabled = false;
				this.WasAborted = true;
				TuningManager.Stop();

				LoggingManager.Post(AlertType.Info, "AutoTuneMonitorWindow.AutoTuneMonitorWindow_KeyDown", "Removing auto tuning restarting shortcut");
				TaskSchedulerHelper.RemoveAutoTuneShortcut();
            }
        }

		/// <summary>
		/// Loads the monitor.
		/// </summary>
		private void LoadMonitor()
		{
			IAutoTuneStatus status = this.TuningManager.GetAutoTuneStatus();

			LoggingManager.Post(AlertType.Info, "Auto tune status? ", status == null ? "Probably auto tuning just started" : status.AutoTuneStatusEnum.ToString());
			
			// The restart shortcut stays installed while the monitor is open and is removed when
			// it closes or tuning is stopped.
			TaskSchedulerHelper.InstallAutoTuneShortcut();

			LoggingManager.Post(AlertType.Info, "AutoTuneMonitorWindow", "Loading Event Ending");
		}

		/// <summary>
		/// Updates the progress.
		/// </summary>
		/// <param name="status">The status.</param>
		private void UpdateProgress(IAutoTuneStatus status)
		{
			if(status == null) 
			{
				LoggingManager.Post(AlertType.Info, "AutoTuneMonitorWindow.UpdateProgress", "Auto tune status is null");
				return;
			}

			// Serialises updates so the task list, log file and progress bar change together for
			// one status.
			lock(_Lock)
			{
				UpdateTasklist(status);

				WriteAutoTuneLog(status);

				// If the AC did not end successfully, inform the user and exit the progress monitor.
				if (AutoTuneStatusEnum.Failed == status.AutoTuneStatusEnum)
				{
					// A failed session closes the window without marking it as aborted.
					new AlertWindow("   Your last auto-tune session failed.") { Owner = this, ShowWarning = false }.ShowDialog();
					WasAborted = false;
					Close();
					return;
				}

				// This is to solve the tail end issue where
				// prgAutoTuneStatus output does not reach 100%		
				if (status.CurrentSessionTimeRemaining.TotalSeconds <= 0)	
				{
					prgAutoTuneStatus.Value = prgAutoTuneStatus.Maximum;
					lblProgressPercent.Content = "100%";
					
				}
				else
				{
					int updateValue = UpdateProgressBar(status);
					prgAutoTuneStatus.Value = updateValue;
					int progressPercent =
					   (int)(((float)updateValue / prgAutoTuneStatus.Maximum) * 100);
					lblProgressPercent.Content = progressPercent + "%";
				}
				
				UpdateTimeText(status);

				// This is taken after UpdateTasklist and WriteAutoTuneLog, so the next write
				// begins one entry below the count shown now.
				_PreviousTasks = this.lbTuningTasks.Items.Count;

				if(TuningManager.IsRunning)
				{
					if(this.WasAborted) 
					{
						LoggingManager.Post(AlertType.Info, "Auto Tune Monitor", "User requested auto tuning abort");

						TaskSchedulerHelper.RemoveAutoTuneShortcut();
					}
				}
				else if(AutoTuneStatusEnum.Successful == status.AutoTuneStatusEnum || AutoTuneStatusEnum.Canceled == status.AutoTuneStatusEnum)
				{
					StopTuningButton.Content = "Close";
					StopTuningButton.IsEnabled = true;

					CloseAutoTuneMonitor();
				}
				else if(status.AutoTuneStatusEnum == AutoTuneStatusEnum.Unknown) 
				{
					this.WasAborted = false;
					this.Close();
				}
			}
		}

		#region Update progress Helper Methods
		private void UpdateTasklist(IAutoTuneStatus status)
		{
			// Only entries beyond the current list count are added, which relies on the status log
			// growing by appending.
			for (int x = this.lbTuningTasks.Items.Count; x<status.Log.Count; x++)
			{
				this.lbTuningTasks.Items.Add(String.Format("{0} {1}", status.Log[x].Timestamp, status.Log[x].Text));
			}

			// lbTuningTasks' SelectedItem binding does not work for programmatic ListBox Item selection
			lbTuningTasks.Items.MoveCurrentToLast();	// Select and focus LbItem
			lbTuningTasks.ScrollIntoView(lbTuningTasks.Items.CurrentItem);	//ScrollIntoFocus
		}

		/// <summary>
		/// Updates the progress bar with values from tuning manager.
		/// </summary>
		private int UpdateProgressBar(IAutoTuneStatus status)
		{					
			int amount;
			TimeSpan elapsed = DateTime.Now.Subtract(status.SessionStartedDateTime);
			TimeSpan currentTaskRemaining = status.CurrentTaskTimeRemaining;

			double taskCompletionPercentage = CalculateCompletionPercentage(elapsed, status.CurrentSessionTimeRemaining);
			double sessionCompletionPercentage = CalculateCompletionPercentage(elapsed, status.CurrentSessionTimeRemaining);

			// Progress is capped at 1. For example, 30 minutes elapsed and 90 remaining gives
			// 0.25, a bar value of 2,500,000 and a label of 25%.
			double percenCompletion = Math.Min(Math.Min(taskCompletionPercentage, sessionCompletionPercentage), 1);

			// Convert the % into a progress bar value
			int progressValue = (int)(percenCompletion * prgAutoTuneStatus.Maximum);

			// An out-of-range result, such as one caused by a start time in the future, keeps the
			// bar's current value.
			if (progressValue >= prgAutoTuneStatus.Minimum && progressValue <= prgAutoTuneStatus.Maximum)
			{
				amount = progressValue;
			}
			else
			{
				amount = Convert.ToInt32(prgAutoTuneStatus.Value);
			}

			return amount;
		}

		/// <summary>
		/// Updates the time elapsed / time remaining.
		/// </summary>
		private void UpdateTimeText(IAutoTuneStatus status)
		{
			this.tbTimeElapsed.Text = AutoTuneSummaryWindow.TimeSpanToString(DateTime.Now.Subtract(status.SessionStartedDateTime));
			// Remaining time is truncated to whole seconds before display.
			this.tbTimeRemaining.Text = TimeSpan.FromSeconds(Convert.ToDouble((long)status.CurrentSessionTimeRemaining.TotalSeconds)).ToString();
		}
		#endregion

		/// <summary>
		/// Writes the auto tune log.
		/// </summary>
		/// <param name="status">The status.</param>
		private void WriteAutoTuneLog(IAutoTuneStatus status)
		{
			StreamWriter sw = null;
			try
			{
				StringBuilder sb = new StringBuilder();
				// The file name depends only on the session start, so every update of one session
				// goes to the same file. The format contains no colons.
				sb.AppendFormat("AutoTuneLog-{0}.txt", status.SessionStartedDateTime.ToString("yyyy'-'MM'-'dd' 'HH'h'mm'm'ss's'"));
				String LogFileName = AppDomain.CurrentDomain.BaseDirectory + @"logs\" + sb.ToString();

				if (null != status.Log)
				{
					// The first write creates the file with a configuration header, and later
					// writes append. The file is opened unshared and written through, one write
					// per update.
					if (System.IO.File.Exists(LogFileName))
					{
						sw = new StreamWriter(new FileStream(LogFileName, FileMode.Append, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough));
					}
					else
					{
						sw = new StreamWriter(new FileStream(LogFileName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough));
						PrependAutoTuneConfiguration(sw, status);
					}

					if (null != sw && null != status.Log)
					{
						sw.WriteLine(" Auto tune status:\t\t\t{0}", status.AutoTuneStatusEnum.ToString());
						sw.WriteLine(" Auto tune current stage:\t\t{0}", status.CurrentStageDescription);
						sw.WriteLine(" Auto tune current task:\t\t{0}", status.CurrentTaskDescription);
						sw.WriteLine(
							 string.Format(
								  " Auto tune current session time remaining:\t{0:00}:{1:00}:{2:00}",
								  status.CurrentSessionTimeRemaining.Hours,
								  status.CurrentSessionTimeRemaining.Minutes,
								  status.CurrentSessionTimeRemaining.Seconds));
						sw.WriteLine(
							 string.Format(
								  " Auto tune current task time remaining:\t\t{0:00}:{1:00}:{2:00}",
								  status.CurrentTaskTimeRemaining.Hours,
								  status.CurrentTaskTimeRemaining.Minutes,
								  status.CurrentTaskTimeRemaining.Seconds));
						sw.WriteLine();

						for (int x = _PreviousTasks - 1; x < status.Log.Count; x++)
						{
							IAutoTuneLogItem data = status.Log[x];
							if (null != data)
							{
								sw.WriteLine(" TimeStamp : {0}\tLog : {1}", data.Timestamp, data.Text);
							}
						}
						sw.WriteLine("---------------------------------------------------");
						sw.Flush();
					}
				}
			}
			catch (Exception ex)
			{
				LoggingManager.Post(AlertType.Error, "Exception during auto tuning logging", ex);
			}
			finally
			{
				if (null != sw)
				{
					try
					{
						sw.Close();
					}
					catch (IOException)
					{
						// The file handle is released even when this last flush fails.
					}
				}
			}
		}

		private double CalculateCompletionPercentage(TimeSpan elapsed, TimeSpan remaining)
		{
			double percentage = (double)elapsed.Ticks / (double)(elapsed.Ticks + remaining.Ticks);
			return percentage;
		}

		/// <summary>
		/// Prepends the auto tune configuration.
		/// </summary>
		/// <param name="sw">The sw.</param>
		/// <param name="status">The status.</param>
		private void PrependAutoTuneConfiguration(StreamWriter sw, IAutoTuneStatus status)
		{
			if (null == sw || null == status)
			{
				return;
			}

			sw.WriteLine("|---------------------------------------|");
			sw.WriteLine("| Auto Tuning Configuration Information |");
			sw.WriteLine("|---------------------------------------|");
			IAutoTuneInput ati = status.AutoTuneInput;
			if (null != ati)
			{
				sw.WriteLine("Tuning time ID:\t\t\t{0}", ati.TuningTimeID);
				sw.WriteLine("Script ID:\t\t\t{0}", ati.ScriptID);
				sw.WriteLine("Voltage Specification ID:\t{0}", ati.VoltageSpecificationID);
			}
			sw.WriteLine("---------------------------------------------------");
			sw.WriteLine("|-----------------|");
			sw.WriteLine("| Auto Tuning Log |");
			sw.WriteLine("|-----------------|");
			sw.WriteLine("---------------------------------------------------");
		}

		#region IAutoTuneObserver Members

		void IAutoTuneObserver.Notify(IObservable o, IAutoTuneStatus autoTuneStatus)
		{
			Action<IAutoTuneStatus> doWithUIAction = delegate(IAutoTuneStatus status)
			{
				UpdateProgress(status);
			};
			// Status arrives from the tuning side and is queued onto the UI thread before the
			// controls are touched.
			lbTuningTasks.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, doWithUIAction, autoTuneStatus);
		}
		#endregion
	}
}
