/*
 * Runs a chosen list of tests one after another on a helper thread and shows their progress in a
 * WPF window. The constructor queues the test IDs, splits the total time evenly per test and
 * builds a grid row for each test. Loading the window wires a half-second timer for the elapsed
 * and remaining clocks, then starts the manager thread. The thread starts the test at the head of
 * the queue and blocks on an auto-reset event. It resumes when Notify, the testing manager's
 * callback, dequeues a passed test and wakes it, or when a fail, cancel or unknown status shuts it
 * down. A second event lets EnsureThreadClosed wait for the thread to finish before the handles
 * are closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Tuning;
using System.Threading;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Interaction logic for StressTestingWindow.xaml
    /// </summary>
    public partial class StressTestingWindow : WindowBase, ITestingObserver
    {
        #region Fields

        // Time
        private DateTime _BeginDateTime, _StartDateTime, _EndDateTime;
        private TimeSpan _AllTestDuration, _TestDuration;
        // Test control
        private Queue<string> _TestQueue;
        /// <summary>
        /// Tests left in the queue; the manager loop runs while this is above zero and re-reads it
        /// from the queue after each wake-up.
        /// </summary>
        private int _TotalTests;
        private Thread _TestManagerThread;
        /// <summary>
        /// The first event wakes the manager loop after a status change; the second is set by the
        /// loop's finally block so EnsureThreadClosed knows the thread has left the loop.
        /// </summary>
        private EventWaitHandle _AutoEvent, _WaitThreadCloseEvent;
        private string _CurrentTestId = string.Empty;
        /// <summary>
        /// Cleared by EnsureThreadClosed and by the thread's own exit, and volatile so the helper
        /// thread sees a change written on another thread; Abort and Close read it to tell whether
        /// a run is still live.
        /// </summary>
        private volatile bool _IsRuningFlag = true;
        // Ui
        private DispatcherTimer _UpdateTimer;
        // singletons 
        private ITestingManager _TestingManager;
        /// <summary>
        /// Last status received in Notify; it is null until the first callback, which the manager
        /// loop takes as leave to start the first test.
        /// </summary>
        private ITestStatus _TestState;

        #endregion

        #region Constructor(s)
  
        /// <summary>
        /// Basic constructor, typically used for showing the UI to design it.
        /// </summary>
        public StressTestingWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// testListId gives the tests to run, in queue order, and tsDurationTime the length of the
        /// whole run.
        /// </summary>
        public StressTestingWindow(IList<string> testListId, TimeSpan tsDurationTime)
        {
            this.InitializeComponent();

            _TestQueue = new Queue<string>();
            _AllTestDuration = tsDurationTime;
            _TestingManager = TuningManager.GetInstance();
            foreach (var item in testListId)
            {
                _TestQueue.Enqueue(item);
            }
            SetGridLayout(testListId);
            _TotalTests = _TestQueue.Count;
            // Each test gets the total minutes divided by the test count, rounded up to whole
            // minutes: 10 minutes over 3 tests gives 3.33, so each test runs 4 minutes and the sum
            // can exceed the total.
            _TestDuration = new TimeSpan(0,
                Convert.ToInt32(Math.Ceiling(Convert.ToDouble(_AllTestDuration.TotalMinutes) / Convert.ToDouble(_TotalTests))),
                0);
        }
        #endregion

        /// <summary>
        /// This method sets the layout of the xaml window
        /// </summary>
        /// <param name="listTestId"></param>
        private void SetGridLayout(IList<string> listTestId)
        {
            int i = 0;
            // Rows follow the order of the manager's Tests, not the order of listTestId, so the
            // grid can list tests in a different order from the run.
            foreach (var item in _TestingManager.Tests)
            {
                if (listTestId.Contains(item.ID))
                {
                    // row definition
                    RowDefinition rowDefinition = new RowDefinition();
                    TestGrid.RowDefinitions.Add(rowDefinition);

                    // tets label
                    Label testLabel = new Label();
                    testLabel.Height = 28;
                    testLabel.Margin = new Thickness(15, 0, 0, 0);
                    FontFamily fontType = new FontFamily(@"./Resources/#Neo Sans Intel");
                    testLabel.FontSize = 13;
                    testLabel.FontFamily = fontType;
                    testLabel.Foreground = FindResource("IntelTextGray") as Brush;
                    testLabel.HorizontalAlignment = HorizontalAlignment.Left;
                    // Notify matches labels by the bare test ID, so this prefixed name keeps the
                    // name label from being overwritten with status text.
                    testLabel.Name = "lblTest" + item.ID;
                    testLabel.Content = item.Metadata["Name"];
                    testLabel.SetValue(Grid.RowProperty, i);
                    testLabel.SetValue(Grid.ColumnProperty, 0);
                    TestGrid.Children.Add(testLabel);

                    // test status label
                    Label statusLabel = new Label();
                    statusLabel.Height = 28;
                    statusLabel.Margin = new Thickness(15, 0, 15, 0);

                    fontType = new FontFamily(@"./Resources/#Neo Sans Intel");
                    statusLabel.FontSize = 13;
                    statusLabel.FontFamily = fontType;
                    statusLabel.Foreground = FindResource("IntelTextGray") as Brush;
                    statusLabel.HorizontalContentAlignment = HorizontalAlignment.Right;
                    // Named with the bare test ID so Notify can find this label by s.TestID and
                    // write the status text into it.
                    statusLabel.Name = item.ID;
                    statusLabel.Content = "Pending";
                    // The row index advances only here, after both labels of a test are placed in
                    // the same row.
                    statusLabel.SetValue(Grid.RowProperty, i++);
                    statusLabel.SetValue(Grid.ColumnProperty, 1);
                    TestGrid.Children.Add(statusLabel);
                }
            }
        }

        private void StressTestingStatus_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                _AutoEvent = new AutoResetEvent(false);

                _WaitThreadCloseEvent = new AutoResetEvent(false);

                // The thread is created here but started only after the timer is wired, since the
                // thread's first step starts the timer.
                _TestManagerThread = new Thread(new ThreadStart(ManagerThread));

                _UpdateTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _UpdateTimer.Interval = TimeSpan.FromMilliseconds(500);

                _UpdateTimer.Tick += new EventHandler(
                    delegate(object s, EventArgs ea)
                    {
                        // inside Dispatcher thread
                        TimeSpan all = DateTime.Now.Subtract(_BeginDateTime);

                        // Remaining time is the begin time plus the total duration minus now,
                        // clamped to zero below once the run overruns, which the per-test rounding
                        // up allows.
                        TimeSpan restTime = _BeginDateTime.Add(_AllTestDuration).Subtract(DateTime.Now);
                        if (restTime.TotalSeconds < 0)
                        {
                            restTime = new TimeSpan(0);
                        }


                        Action<string, string> del = delegate (string strElapsed, string strRemaining)
                        {
                            this.tbTimeElapsed.Text = strElapsed;
                            this.tbTimeRemaining.Text = strRemaining;
                        };

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, del, AutoTuneSummaryWindow.TimeSpanToString(all), AutoTuneSummaryWindow.TimeSpanToString(restTime));
                    });

                _TestManagerThread.Start();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Error, UI.Properties.Resources.Error, ex);
                var errWin = new ErrorWindow("Error initializing the Intel(R) Stress Testing Status Window.", ex);
                errWin.ShowDialog();
            }
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Window

        private void Window_Closed(object sender, EventArgs e)
        {
            // On close, a test still reported as Running is stopped so it does not outlive the
            // window.
            if (_IsRuningFlag && _TestState != null && _TestState.Status == TestStatusEnum.Running)
            {
                _TestingManager.Stop(this, _TestState.UserState);
            }
        }
        #endregion


        void ManagerThread()
        {
            try
            {
                // _BeginDateTime is set once here and is the base for the timer's clocks and for
                // Notify's overall progress.
                _UpdateTimer.Start();
                _BeginDateTime = DateTime.Now;
                while (_TotalTests > 0 && _IsRuningFlag)
                {
                    // Peek leaves the test in the queue; only Notify's Passed branch removes it,
                    // so a test that has not passed stays at the head.
                    _CurrentTestId = _TestQueue.Peek(); ;
                    if (!string.IsNullOrEmpty(_CurrentTestId))
                    {
                        // A test starts only when there is no state yet or the last one passed.
                        // A failure ends the run: Notify then wakes the loop to stop.
                        if (_TestState == null || _TestState.Status == TestStatusEnum.Passed)
                        {
                            _StartDateTime = DateTime.Now;
                            _EndDateTime = DateTime.Now + _TestDuration;
                            _TestingManager.Start(this, _CurrentTestId, _TestDuration, null);
                        }
                    }
                    // Blocks until Notify or EnsureThreadClosed sets the event; as an auto-reset
                    // event it lets one wait through per Set.
                    _AutoEvent.WaitOne();
                    // Re-reads the count after a pass removed a test; when the last test passes
                    // this becomes zero and the loop ends.
                    _TotalTests = _TestQueue.Count;
                }
            }
            catch (ThreadAbortException threadEx)
            {
                LoggingManager.Post(AlertType.Error, UI.Properties.Resources.Error, threadEx);

            }
            catch (Exception e)
            {
                LoggingManager.Post(AlertType.Error, UI.Properties.Resources.Error, e);

                // The error window is a WPF window, so it is made and shown on this window's
                // dispatcher, not on the helper thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    var errWin = new ErrorWindow("Error in Intel(R) Stress Test helper thread.", e);
                    errWin.ShowDialog();
                }));
            }
            finally
            {
                // However the loop ends, the timer stops, the flag is cleared and the close event
                // is set, which is what EnsureThreadClosed waits on.
                _UpdateTimer.Stop();
                _IsRuningFlag = false;
                _WaitThreadCloseEvent.Set();
            }
        }

        /// <summary>
        /// This method Ensures that the thread is closed.
        /// </summary>
        private void EnsureThreadClosed()
        {
            // After the first call the thread field is null, so later calls do nothing and the
            // closed handles are not touched again.
            if (_TestManagerThread != null)
            {
                _IsRuningFlag = false;
                // Clearing the flag before waking the loop makes it fall out of its while
                // condition instead of starting another test.
                _AutoEvent.Set();
                // Waits for the thread's finally block before disposing the events that the thread
                // uses.
                _WaitThreadCloseEvent.WaitOne();
                if (_UpdateTimer.IsEnabled)
                {
                    _UpdateTimer.Stop();
                }
                _TestManagerThread = null;
                _AutoEvent.Close();
                _WaitThreadCloseEvent.Close();
            }
        }
        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {

            // While a run is live the button stops the current test; the resulting status ends the
            // run through Notify and turns the button into Close, after which a further click
            // closes the window.
            if (_IsRuningFlag)
            {
                if (_TestState != null && _TestState.Status == TestStatusEnum.Running)
                {
                    _TestingManager.Stop(this, _TestState.UserState);
                }
            }
            else
            {
                Close();
            }

        }

        #region ITestingObserver Members

        /// <summary>
        /// Called by the testing manager for each status change of the current test; UI changes go
        /// through the window's dispatcher, while the queue and events are handled directly.
        /// </summary>
        void ITestingObserver.Notify(IObservable o, ITestStatus s)
        {

            TimeSpan all = DateTime.Now - _BeginDateTime;
            TimeSpan one = DateTime.Now - _StartDateTime;

            // Overall and per-test progress in percent, capped at 100: 150 seconds into a 600
            // second run gives 25, and an overrun reads 100.
            double progressVal = Math.Min(100, Convert.ToDouble((all.TotalSeconds / _AllTestDuration.TotalSeconds) * 100));
            double progressTest = Math.Min(100, Convert.ToDouble((one.TotalSeconds / _TestDuration.TotalSeconds) * 100));

            Action<double> uiAction = delegate (double dblPercent)
            {
                this.progressBar1.Value = dblPercent;
            };
            Action<string, string> updateUiDel = delegate (string strTestId, string strMsg)
                      {
                          foreach (UIElement item in this.TestGrid.Children)
                          {
                              Label l = item as Label;
                              if (l != null && l.Name.Equals(strTestId))
                              {
                                  l.Content = strMsg;
                              }
                          }
                      };

            Action<string> del = delegate (string strAbortTitle)
                      {
                          this.AbortButton.Content = strAbortTitle;
                      };

            // The progress bar shows overall progress; the per-test percent goes only into the
            // status text.
            this.progressBar1.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, uiAction, progressVal);

            string result = string.Empty;

            // Stored before the switch so Abort and Close see the latest status and the manager
            // loop sees Passed when it wakes.
            _TestState = s;

            switch (_TestState.Status)
            {
                case TestStatusEnum.Cancelled:
                    {
                        // Stops the manager thread; the check after the switch calls
                        // EnsureThreadClosed again, which then does nothing.
                        EnsureThreadClosed();
                        result = string.Format("{0} ({1:F0}%)", "Cancelled", progressTest);
                    }
                    break;
                case TestStatusEnum.Failed:
                    {
                        result = string.Format("{0} ({1:F0}%)", "Failed", progressTest);
                    }
                    break;
                case TestStatusEnum.Passed:
                    {
                        // The test is dequeued before the event is set, so the woken loop counts
                        // and peeks the shortened queue.
                        Monitor.Enter(_TestQueue);
                        try
                        {
                            if (_TestQueue.Count > 0)
                            {
                                _TestQueue.Dequeue();
                            }
                            _CurrentTestId = _TestQueue.Count > 0 ? _TestQueue.Peek() : string.Empty;
                            _AutoEvent.Set();
                        }
                        finally
                        {
                            Monitor.Exit(_TestQueue);
                        }

                        result = string.Format("{0} ({1:F0}%)", "Passed", progressTest);
                        // When the passed test was the last, the Abort button becomes Close; the
                        // loop then ends on its own.
                        if (_TestQueue.Count == 0)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, del, "Close");

                        }
                    }
                    break;
                case TestStatusEnum.Running:
                    {
                        result = string.Format("{0} ({1:F0}%)", "In Progress", progressTest);
                    }
                    break;
                case TestStatusEnum.Unknown:
                    {
                        result = string.Format("{0} ({1:F0}%)", "Unknown", progressTest);
                    }
                    break;
            }

            // Fail, Cancel and Unknown all end the run, so the manager thread is stopped and the
            // button becomes Close.
            if (_TestState.Status != TestStatusEnum.Running && _TestState.Status != TestStatusEnum.Passed)
            {
                EnsureThreadClosed();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, del, "Close");
            }

            // Writes the status text, for example "Passed (100%)", into the status label whose
            // name matches the test ID reported in the status.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, updateUiDel, s.TestID, result);
        }

        #endregion
    }
}
