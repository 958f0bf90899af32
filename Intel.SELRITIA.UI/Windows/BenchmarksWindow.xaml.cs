/*
 * Window for choosing and launching benchmark programs, and for starting timed stress tests. On
 * load it fills the recent-programs combo box from the registry through an MRU manager. It also
 * builds the stress-test choices from the testing manager's tests. Browsing adds new executables
 * to both the combo box and the MRU, and closing writes the MRU back and raises OnBenchmarksClose.
 * The stress-test window is held in a field from launch until its Closed event clears it, so at
 * most one runs at a time from this window. Failures in handlers are logged, and some also show an
 * error window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.UI.Properties;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.Preferences;

using Microsoft.Win32;
using Intel.SELRITIA.UI.Windows.Palettes;

namespace Intel.SELRITIA.UI.Windows
{
    public delegate void BenchmarksClose();

    public partial class BenchmarksWindow : WindowBase
    {
        /// <summary>
        /// Raised by Window_Closing after the MRU list is written to the registry.
        /// </summary>
        public event BenchmarksClose OnBenchmarksClose;
        
        public string _testType;
        /// <summary>
        /// Created and bound to ddRecent in Window_Loaded, then used by the browse handler and
        /// Window_Closing, so both rely on the window having loaded first.
        /// </summary>
        private MRUManager m_objMRUManager;

        /// <summary>
        /// Non-null only while a stress-test window launched from here is open;
        /// LaunchStressTestButton_Click opens no other window until _stressTestingStatus_Closed
        /// clears it.
        /// </summary>
        private StressTestingWindow _StressTestingStatus;
        /// <summary>
        /// Taken from TuningManager.GetInstance() in Window_Loaded; only its Tests list is read
        /// here.
        /// </summary>
        private ITestingManager _TestingManager;

        public BenchmarksWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }

        private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the primary button is down;
                // that case is logged rather than passed on.
                DragMove();
            }
            catch (InvalidOperationException invalidOperationException)
            {
                LoggingManager.Post(AlertType.High, "None primary mouse button pressed", invalidOperationException);
            }
        }

        private void BtnOpen_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            try
            {
                using (var waitCursor = new WaitCursor())
                {
                    // Runs whatever path is selected in the recent list through the shell; with
                    // nothing selected, an error window opens and nothing is started.
                    if (!string.IsNullOrEmpty((string)ddRecent.SelectedValue))
                    {
                        Process.Start((string)ddRecent.SelectedValue);
                    }
                    else
                    {
                        var objErrorWindow = new ErrorWindow(Properties.Resources.ErrorStart, Properties.Resources.ErrorStartingProgram);
                        objErrorWindow.Owner = this;
                        objErrorWindow.ShowDialog();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Post(AlertType.Medium, Properties.Resources.Error, e);

                Exception newError = null;
                {
                    if (e != null)
                    {
                        string localizedMessage = e.Message;
                        if (localizedMessage != null)
                        {
                            // Any %1 placeholder in the exception text is filled with the combo
                            // box's text, so the message names the program that failed to start.
                            localizedMessage = localizedMessage.Replace("%1", ddRecent.Text);
                        }

                        newError = new Exception(localizedMessage);
                    }
                }

                var objErrorWindow = new ErrorWindow(Properties.Resources.ErrorStartingProgram, newError);
                objErrorWindow.Owner = this;
                objErrorWindow.ShowDialog();
            }
        }

        private void DDDLaunchButton_OnClick(object objSender, RoutedEventArgs objEventArgs)
        {
            try
            {
                using (var waitCursor = new WaitCursor())
                {
                    var objFileBrowser = new OpenFileDialog();
                    // Only .exe files are offered in the browse dialog.
                    objFileBrowser.Filter = "Executable Files (.exe)|*.exe";

                    bool? objDialogResult = objFileBrowser.ShowDialog(this);
                    if (objDialogResult == true)
                    {
                        // Items are path strings, so Contains compares them by value; a path
                        // already listed is just reselected and is not written to the MRU again.
                        if (!ddRecent.Items.Contains(objFileBrowser.FileName))
                        {
                            ddRecent.Items.Insert(0, objFileBrowser.FileName);
                            ddRecent.SelectedValue = objFileBrowser.FileName;

                            // If more than 5 items in the combobox then remove last one
                            if (ddRecent.Items.Count > 5)
                            {
                                // The new path sits at index 0, so removing index 5 drops the
                                // oldest entry and keeps five; for example, six items after the
                                // insert become five.
                                ddRecent.Items.RemoveAt(5);
                            }

                            if (!string.IsNullOrEmpty((string)ddRecent.SelectedValue))
                            {
                                // Add file to MRU and then update registry
                                m_objMRUManager.AddFile((string)ddRecent.SelectedValue);
                                m_objMRUManager.WriteToRegistry();
                            }
                        }
                        else
                        {
                            // If already in list reselect the item instead of duplicating items
                            ddRecent.SelectedValue = objFileBrowser.FileName;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Post(AlertType.Medium, Properties.Resources.Error, e);
            }
        }

        private void Window_Loaded(object objSender, RoutedEventArgs objEventArgs)
        {
            // The feature-usage entry is logged once per window instance, even if Loaded fires
            // again.
            if (m_bWindowLoadedLogged == false)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA.Tests");
                m_bWindowLoadedLogged = true;
            }

            try
            {
                m_objMRUManager = new MRUManager();

                // Loads the recent files from the registry path in settings into ddRecent; a
                // failure anywhere in this block, including the test lookups below, shows the
                // registry-read error.
                m_objMRUManager.Initialize(ddRecent, Intel.SELRITIA.Preferences.Settings.Default.MRURegistryPath);

                _TestingManager = TuningManager.GetInstance();

                var toolTip = new Dictionary<IList<string>, string>();
                var benchmarks = new List<string>();

                // The "All Test" key is the same list object that the loop fills, so once the loop
                // ends it holds every test ID; for example, tests A and B give keys [A, B], [A]
                // and [B].
                toolTip.Add(benchmarks, "All Test");
                foreach (ITest test in _TestingManager.Tests)
                {
                    benchmarks.Add(test.ID);
                    // Each key is a new list, so keys are compared by reference and repeated IDs
                    // never collide; the Name lookup throws if a test lacks that metadata, which
                    // ends in the catch below.
                    toolTip.Add(new List<string>() { test.ID }, test.Metadata["Name"]);
                }

                // The combo box items are KeyValuePair entries of an ID list and a display name,
                // which LaunchStressTestButton_Click unboxes.
                StressTestComboBox.ItemsSource = toolTip;
            }
            catch (Exception readError)
            {
                LoggingManager.Post(AlertType.Medium, Properties.Resources.Error, readError);

                var objErrorBox = new ErrorWindow(Properties.Resources.ErrorReadAccess, Properties.Resources.ErrorSystemRegistryRead);
                objErrorBox.ShowDialog();
            }
        }
        
        private void Window_Closing(object objSender, CancelEventArgs objEventArgs)
        {
            try
            {
                // Runs on every close, the close button included; the error path only shows a
                // window and leaves the close to go ahead.
                m_objMRUManager.WriteToRegistry();
                OnBenchmarksClose();
            }
            catch (Exception e)
            {
                LoggingManager.Post(AlertType.Medium, Properties.Resources.Error, e);

                var objErrorBox = new ErrorWindow(Properties.Resources.Error, Properties.Resources.ErrorTestwindowClose);
                objErrorBox.ShowDialog();
            }
        }

        private void TestDurationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Updates are skipped while the label is still null, as when the slider reports a
            // value before the label element exists.
            if (TestDurationLabel != null)
            {
                // The slider value is in minutes, truncated. For example, 45 gives "45 min(s)", 90
                // splits into 1 hour and 30 minutes, and 120 gives "2 hour(s)". Exactly 60 stays
                // "60 min(s)" because the split needs more than 60.
                int minutes = (int)e.NewValue;
                int hours = 0;

                string format = "{0} min(s)";

                if (minutes > 60)
                {
                    hours = minutes / 60;
                    minutes %= 60;

                    format = "{1} hour(s), {0} min(s)";
                }

                // This is also reached without an hour split, so a value of 0 shows "0 hour(s)".
                if (minutes == 0)
                {
                    format = "{1} hour(s)";
                }

                TestDurationLabel.Content = string.Format(format, minutes, hours);
            }
        }

        private void LaunchStressTestButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_StressTestingStatus == null)
                {
                    FeatureUsageLog.LogFeatureUsage("SELRITIA.Tests.BeginStressTesting");

                    // Unboxing needs a selected item; with none, the cast throws and the click is
                    // only logged at low level.
                    KeyValuePair<IList<string>, string> selected = (KeyValuePair<IList<string>, string>)StressTestComboBox.SelectedItem;

                    // Convert.ToInt32 rounds the slider value to whole minutes (halves to even),
                    // and the test runs for that many minutes.
                    _StressTestingStatus = new StressTestingWindow(selected.Key, new TimeSpan(0, Convert.ToInt32(TestDurationSlider.Value), 0));

                    _StressTestingStatus.Closed += new EventHandler(_stressTestingStatus_Closed);

                    _StressTestingStatus.Owner = this;
                    // ShowDialog blocks this handler until the stress-test window is closed.
                    _StressTestingStatus.ShowDialog();
                }

            }
            catch (Exception error)
            {
                LoggingManager.Post(AlertType.Low, "Benchmarks::LaunchStressTest", error);
            }
        }

        private void _stressTestingStatus_Closed(object sender, EventArgs e)
        {
            try
            {
                if (_StressTestingStatus != null)
                {
                    // Close on an already closed window is caught by the surrounding handler; the
                    // field is cleared first so another run can start either way.
                    StressTestingWindow closedWindow = _StressTestingStatus;
                    _StressTestingStatus = null;
                    closedWindow.Close();
                }
            }
            catch (Exception error)
            {
                LoggingManager.Post(AlertType.Low, "Benchmarks::CloseStressTest", error);
            }
        }
    }
}
