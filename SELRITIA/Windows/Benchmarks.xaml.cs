/*
 * Runs the Tests window, which starts a stress test and launches user-chosen benchmark programs
 * from a recent-programs list. The stress test type comes from a combo and the duration from a
 * slider, and together they open a single StressTestingStatus window. Window_Loaded makes sure the
 * registry key exists and then builds the MRUManager around the ddRecent combo. The Browse handler
 * and Window_Closing both save that list back to the registry. All of these handlers share the
 * recent list, so Loaded must have run before either of them saves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA;
using Intel.SELRITIA.Enumerations;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Utilities;
using Microsoft.Win32;

namespace Intel.SELRITIA.Windows
{
	public partial class Benchmarks : SELRITIAWindow
	{
        public string _testType;
        private string m_strRegistryPath;
        /// <summary>
        /// Created in Window_Loaded and null until then; the Browse handler and Window_Closing save
        /// the recent list through it.
        /// </summary>
        private MRUManager m_objMRUManager;
        /// <summary>
        /// Non-null while a stress-test status window is open; its Closed handler resets it to null
        /// so another test can be launched.
        /// </summary>
        private StressTestingStatus _stressTestingStatus;

        public event BenchmarksClose OnBenchmarksClose;
		
		#region Constructor
        public Benchmarks()
            : base("Tests.htm")
		{
			// Required to initialize variables
			InitializeComponent();

            // The registry path is read once here; Window_Loaded uses it both to create the key
            // and to initialise the MRU manager.
            m_strRegistryPath = SELRITIA2.Settings.MRURegistryPath;
        }
		#endregion

		#region Event Handlers
        
		private void CloseButton_Click(Object objSender, RoutedEventArgs objEventArgs)
		{
			Close();
		}

		private void window_elements_MouseLeftButtonDown(Object objSender, MouseButtonEventArgs objEventArgs)
		{
			DragMove();
		}

        private void BtnOpen_Click(Object sender, RoutedEventArgs e)
        {
			try
			{
                using (new WaitCursor())
                {
                    // SelectedValue is the stored executable path; if nothing is selected or the
                    // entry is empty, the start error is shown instead of a launch.
                    if (!string.IsNullOrEmpty((string)ddRecent.SelectedValue))
                    {
                        Process.Start((string)ddRecent.SelectedValue);
                    }
                    else
                    {
                        var objErrorWindow = new ErrorWindow(Resource.ErrorStart, Resource.ErrorStartingProgram) {Owner = this};
                        objErrorWindow.ShowDialog();
                    }
                }
			}
			catch (Exception ex)
			{
				LoggerProxy.LogException(Resource.Error, ex);
                var objExTmp = ex.Message;
                // Any %1 placeholder in the message is replaced with the program path shown in the
                // drop-down before the message is displayed.
                if (objExTmp != null)
                    objExTmp = objExTmp.Replace("%1", ddRecent.Text);
                var objErrorWindow = new ErrorWindow(Resource.ErrorStartingProgram, new Exception(objExTmp)) { Owner = this };
                objErrorWindow.ShowDialog();
			}
        }

        private void DDDLaunchButton_OnClick(Object objSender, RoutedEventArgs objEventArgs)
        {
            try
            {
                using (new WaitCursor())
                {
                    var dialog = new OpenFileDialog();
                    dialog.Filter = "Executable Files (.exe)|*.exe";
                    var result = dialog.ShowDialog(this);
                    if (result.GetValueOrDefault() && result.HasValue)
                    {
                        if (!ddRecent.Items.Contains(dialog.FileName))
                        {
                            // New picks go to the top and become the selection. The list is capped
                            // at five, so when a sixth path is inserted the oldest entry moves to
                            // index 5 and is removed.
                            ddRecent.Items.Insert(0, dialog.FileName);
                            ddRecent.SelectedValue = dialog.FileName;
                            if (ddRecent.Items.Count > 5)
                            {
                                ddRecent.Items.RemoveAt(5);
                            }
                            // Only newly added paths are saved, and the registry is written
                            // straight away rather than waiting for Window_Closing.
                            if (!string.IsNullOrEmpty((string)ddRecent.SelectedValue))
                            {
                                m_objMRUManager.AddFile((string)ddRecent.SelectedValue);
                                m_objMRUManager.WriteToRegistry();
                            }
                        }
                        else
                        {
                            // A path already in the list is only selected; its position stays the
                            // same and nothing is written.
                            ddRecent.SelectedValue = dialog.FileName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here, including registry writes, are logged without showing the user a
                // dialog.
                LoggerProxy.LogException(Resource.Error, ex);
            }
        }
		
		/// <summary>
		/// Window Loaded event handler
		/// </summary>
		private void Window_Loaded(Object objSender, RoutedEventArgs objEventArgs)
		{
            // The flag makes the feature usage be logged only the first time Loaded fires for this
            // window.
            if (!m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA.Tests");
                m_bWindowLoadedLogged = true;
            }
			try
			{
				// The key is created before the MRU manager receives its path.
				// LoadSettingsFromRegistry catches its own errors, so setup carries on even if key
				// creation fails.
				LoadSettingsFromRegistry();
                m_objMRUManager = new MRUManager();
                m_objMRUManager.Initialize(ddRecent, m_strRegistryPath);
                // The combo shows each Value through DisplayMemberPath, and its SelectedItem is a
                // KeyValuePair that LaunchStressTestButton_Click casts back to get the
                // StressTestTypes key.
                var _dataSource = new Dictionary<StressTestTypes, string>() { 
                    {StressTestTypes.All, "All Tests"},
                    {StressTestTypes.Memory, "Memory Test"},
                    {StressTestTypes.Processor, "Processor Test"}
                    };
                StressTestComboBox.ItemsSource = _dataSource;
            }
			catch(Exception exception)
			{
				LoggerProxy.LogException(Resource.Error, exception);
				ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorReadAccess, Resource.ErrorSystemRegistryRead);
				objErrorWindow.ShowDialog();
			}

        }
		
		private void Window_Closing(Object objSender, CancelEventArgs objEventArgs)
		{
            try
            {
                // Saves the recent list again and then raises OnBenchmarksClose; a failure is
                // shown in a dialog, but the close always goes ahead.
                m_objMRUManager.WriteToRegistry();

                OnBenchmarksClose();
            }
            catch (Exception ex)
            {
                LoggerProxy.LogException(Resource.Error, ex);
                var objErrorWindow = new ErrorWindow(Resource.Error, Resource.ErrorTestwindowClose);
                objErrorWindow.ShowDialog();
            }
		}

		#endregion

		#region Registry Methods
		
		private void LoadSettingsFromRegistry()
		{
			try
			{
                // CreateSubKey opens the key under HKEY_LOCAL_MACHINE or creates it; the returned
                // key is not kept, so this step only makes sure the key exists.
                using (Registry.LocalMachine.CreateSubKey(m_strRegistryPath))
                {
                }
			}
			catch(Exception exception)
			{
				LoggerProxy.LogException(Resource.Error, exception);
				ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorReadAccess, Resource.ErrorSystemRegistryRead);
				objErrorWindow.ShowDialog();
			}
		}

		#endregion

		#region Helper Functions
        private List<string> GetProgramFilePaths()
        {
            // Collects the 64-bit, x86 and default Program Files folders in that order and skips
            // unset variables; duplicates are not removed, so one folder can appear twice.
            var directories = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ProgramW6432")))
                {
                    directories.Add(Environment.GetEnvironmentVariable("ProgramW6432"));
                }
            }
            catch (Exception x)
            {
                LoggerProxy.LogException("Benchmarks", x);
            }

            try
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ProgramFiles(x86)")))
                {
                    directories.Add(Environment.GetEnvironmentVariable("ProgramFiles(x86)"));
                }
            }
            catch (Exception x)
            {
                LoggerProxy.LogException("Benchmarks", x);
            }

            try
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ProgramFiles")))
                {
                    directories.Add(Environment.GetEnvironmentVariable("ProgramFiles"));
                }
            }
            catch (Exception x)
            {
                LoggerProxy.LogException("Benchmarks", x);
            }
            return directories;
        }

		#endregion

        private void TestDurationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The label can still be null when the slider's initial Value raises ValueChanged
            // during InitializeComponent, because the slider is created before the label.
            if (TestDurationLabel != null)
            {
                int iMinutes = (int)e.NewValue;
                int iHours = 0;
                string strTemplate = "{0} min(s)";

                // Values up to 60 stay in minutes. For example, 90 becomes 1 hour and 30 minutes,
                // shown as "1 hour(s), 30 min(s)", while 120 leaves 0 minutes and is shown as "2
                // hour(s)".
                if (iMinutes > 60)
                {
                    iHours = iMinutes / 60;
                    iMinutes = iMinutes % 60;
                    strTemplate = "{1} hour(s), {0} min(s)";
                }

                // Because the slider minimum is 1, minutes can only be zero for whole hours above
                // 60.
                if (iMinutes == 0)
                {
                    strTemplate = "{1} hour(s)";
                }

                TestDurationLabel.Content = string.Format(strTemplate, iMinutes, iHours);
            }
        }

        private void LaunchStressTestButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only one status window can be open; clicks made while one is open are ignored.
                if (_stressTestingStatus == null)
                {
                    // If no test type is selected the unboxing cast throws, and the exception is
                    // only logged below.
                    var item = (KeyValuePair<StressTestTypes, string>)StressTestComboBox.SelectedItem;
                    // The slider holds whole minutes, and TimeSpan accepts minutes above 59, so 90
                    // becomes 1 h 30 min.
                    _stressTestingStatus = new StressTestingStatus(item.Key, new TimeSpan(0, Convert.ToInt32((TestDurationSlider.Value)), 0));
                    _stressTestingStatus.Closed += _stressTestingStatus_Closed;
                    _stressTestingStatus.Owner = this;

                    // launch the stress testing window
                    _stressTestingStatus.Show();
                }
            }
            catch (Exception ex)
            {
                LoggerProxy.LogException("Benchmarks::LaunchStressTest", ex);
            }
        }

        void _stressTestingStatus_Closed(object sender, EventArgs e)
        {
            try
            {
                if (_stressTestingStatus != null)
                {
                    // Release the window reference so it can be garbage collected
                    _stressTestingStatus = null;
                }
            }
            catch (Exception ex)
            {
                LoggerProxy.LogException("Benchmarks::CloseStressTest", ex);
            }
        }
	}
}
