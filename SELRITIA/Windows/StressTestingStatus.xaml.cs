/*
 * Runs the selected memory and processor stress tests one after another, splitting the requested
 * duration evenly between them, and reports overall and per-test progress. The constructor queues
 * one test per selected flag and removes the rows of tests not selected. On load, a manager thread
 * starts each queued test, waits out its time, joins it and dequeues it. A BackgroundWorker polls
 * the clock to drive the progress bar and refresh the running test's status. The two threads share
 * the queue and the start-time dictionary under locks. Every UI change is passed to the
 * dispatcher, and aborting the manager thread stops the running test.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.AutoTune;
using Intel.SELRITIA.Enumerations;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;

namespace Intel.SELRITIA.Windows
{
    public partial class StressTestingStatus : SELRITIAWindow
    {
        /// <summary>
        /// Passes a help page name to the base window and creates only the start-time dictionary;
        /// the queue and duration are set by the other constructor.
        /// </summary>
        public StressTestingStatus()
            : base("StressTestingStatus.htm")
        {
            InitializeComponent();

#region VariableInitialization
            _TestStartDictionary = new System.Collections.Generic.Dictionary<object, object[]>();
#endregion
        }

        public StressTestingStatus(StressTestTypes testType, TimeSpan endTimeValue)
            : base(String.Empty)
        {
            InitializeComponent();

#region VariableInitialization
            _TestQueue = new System.Collections.Generic.Queue<StressTestWrapper.IStressTest>();
            _TestStartDictionary = new System.Collections.Generic.Dictionary<object, object[]>();
            _TestDuration = endTimeValue;
#endregion
            try
            {
                // testType is a flag set, so both tests may be chosen. Memory is queued first and
                // therefore runs first.
                if (StressTestTypes.Memory == (testType & StressTestTypes.Memory))
                {
                    _TestQueue.Enqueue(new StressTestWrapper.StressTestMemory());
                }
                else
                {
                    MemoryTestGrid.Visibility = Visibility.Collapsed;
                    spMainPanel.Children.Remove(MemoryTestGrid);
                    // With the memory row removed, this margin keeps the processor row clear of
                    // the elements above it.
                    ProcessorTestGrid.Margin = new Thickness(0, 20, 0, 0);
                }

                if (StressTestTypes.Cpu == (testType & StressTestTypes.Cpu))
                {
                    _TestQueue.Enqueue(new StressTestWrapper.StressTestCpu());
                }
                else
                {
                    ProcessorTestGrid.Visibility = Visibility.Collapsed;
                    spMainPanel.Children.Remove(ProcessorTestGrid);
                }
                // The count is fixed here and later divides the total duration into equal shares.
                _TotalTests = _TestQueue.Count;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow windowStressError = new ErrorWindow("Error initializing the Intel(R) Stress Testing Library.", e);
                windowStressError.ShowDialog();
                // After an init failure, the Abort button is relabelled Close so the next click
                // closes the window.
                AbortButton_SimulatedClick();
            }
        }

        private void StressTestingStatus_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The start time must be set before InitializeProgressBar, which measures the
                // total duration from it.
                _StartDateTime = DateTime.Now;

                InitializeProgressBar();
                _TestManagerThread = new Thread(new ThreadStart(ManagerThread));
                _TestManagerThread.SetApartmentState(ApartmentState.STA);
                _TestManagerThread.Start();
                // The worker only exists after InitializeProgressBar has run, so this call must
                // come after it.
                _BackgroundWorker.RunWorkerAsync();
            }
            catch(Exception exception)
            {
                LoggerProxy.LogException(Resource.Error, exception);
                ErrorWindow windowStressError = new ErrorWindow("Error initializing the Intel(R) Stress Testing Status Window.", exception);
                windowStressError.ShowDialog();
                AbortButton_SimulatedClick();
            }
        }

        #region UIEvents

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The manager thread is stopped first so a running test is halted before the window
            // goes away.
            EnsureTestThreadClosed();
            Close();
        }
        #endregion
        #region Utility
        private void InitializeProgressBar()
        {
            try
            {
                // This equals _TestDuration, because EndTestDateTime is the start time plus that
                // duration.
                TimeSpan totalTestDuration = EndTestDateTime - _StartDateTime;
                TimeSpan currentTestDuration = DateTime.Now - _StartDateTime;
                _BackgroundWorker = new BackgroundWorker();
                _BackgroundWorker.WorkerReportsProgress = true;
                _BackgroundWorker.WorkerSupportsCancellation = true;

                _BackgroundWorker.DoWork += new DoWorkEventHandler(
                                    delegate(object s, DoWorkEventArgs args)
                                    {
                                        BackgroundWorker b = s as BackgroundWorker;
                                        currentTestDuration = DateTime.Now - _StartDateTime;
                                        // The loop ends when the overall time passes or when the
                                        // manager thread cancels the worker.
                                        while (currentTestDuration.TotalSeconds < totalTestDuration.TotalSeconds)
                                        {
                                            // until cancellation is pending ...
                                            currentTestDuration = DateTime.Now - _StartDateTime;
                                            if (currentTestDuration.TotalSeconds >= totalTestDuration.TotalSeconds)
                                                return;
                                            if (b.CancellationPending)
                                            {
                                                args.Cancel = true;
                                                return;
                                            }
                                            // Report progress as a percentage of the background worker's completeness
                                            double percent = Convert.ToDouble(
                                                (currentTestDuration.TotalSeconds / totalTestDuration.TotalSeconds)
                                                * 100);
                                            b.ReportProgress(Convert.ToInt32(percent));
                                            // The lock keeps the manager thread from dequeuing
                                            // while the head test is read and its status
                                            // refreshed.
                                            lock (_TestQueue)
                                            {
                                                if (_TestQueue.Count > 0)
                                                    UpdateStressTestStatus(_TestQueue.Peek(), true, false, false);
                                            }
                                            // Sleep(0) gives up the rest of the time slice between
                                            // polls of the clock.
                                            Thread.Sleep(0);
                                        }
                                    }
                    );
                _BackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(
                                    delegate(object s, ProgressChangedEventArgs args)
                                    {
                                        progressBar1.Value = args.ProgressPercentage;
                                    }
                    );
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow windowStressError = new ErrorWindow("Error initializing the Intel(R) Stress Testing Status window progress bar.", e);
                windowStressError.ShowDialog();
                AbortButton_SimulatedClick();
            }

        }


        /// <summary>
        /// Runs on its own thread. It starts the head test on the first pass, polls until that
        /// test's end time, then joins it, posts its final status and dequeues it. The next test
        /// starts on the following pass.
        /// </summary>
        private void ManagerThread()
        {
            StressTestWrapper.IStressTest currentTestInProgress = null;
            DateTime currentTestEndTime = DateTime.Now;
            try
            {
                while (_TestQueue.Count > 0)
                {
                    // currentTestInProgress is null at start and after each dequeue, which marks a
                    // test that still needs starting.
                    bool bFirstIteration = (null == currentTestInProgress);
                    currentTestInProgress = _TestQueue.Peek();

                    if (bFirstIteration)
                    {
                        // start test
                        int testMinutes = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(_TestDuration.TotalMinutes) / Convert.ToDouble(_TotalTests)));
                        TimeSpan testDuration = new TimeSpan(0, testMinutes, 0);
                        DateTime currentTestStartTime = DateTime.Now;
                        currentTestEndTime = currentTestStartTime + testDuration;
                        lock (_TestStartDictionary)
                        {
                            // The start and end times must be recorded before Start, because
                            // UpdateStressTestStatus ignores tests missing from the dictionary.
                            _TestStartDictionary[currentTestInProgress] = new object[] { currentTestStartTime, currentTestEndTime };
                        }
                        currentTestInProgress.Start(testDuration);
                    }
                    else if (DateTime.Now > currentTestEndTime)
                    {
                        // Join waits for the test to finish, so its TestSuccess is final before
                        // the status is posted.
                        currentTestInProgress.Join();
                        lock (_TestQueue)
                        {
                            // The end time has passed, so the percentage caps at 100 and this
                            // not-in-progress update shows Passed or Failed.
                            UpdateStressTestStatus(_TestQueue.Dequeue(), false, false, false);
                            if (_TestQueue.Count > 0)
                            {
                                currentTestInProgress = null;
                            }
                            else
                            {
                                // With the last test finished, the Abort button is relabelled
                                // Close on the UI thread.
                                AbortButton.Dispatcher.Invoke(
                                    DispatcherPriority.Normal,
                                    new UpdateButtonCallback(this.Update),
                                    AbortButton,
                                    new object[] { "Close" });
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(0);
                    }
                }
                // This stops the progress worker once every test has run.
                _BackgroundWorker.CancelAsync();
            }
            catch(ThreadAbortException e)
            {
                // This is reached when EnsureTestThreadClosed aborts the thread. The head test is
                // stopped and joined, and ResetAbort lets the thread end normally instead of
                // rethrowing.
                _BackgroundWorker.CancelAsync();
                currentTestInProgress = _TestQueue.Peek();
                currentTestInProgress.Stop();
                currentTestInProgress.Join();
                Thread.ResetAbort();
                LoggerProxy.LogWarnException(Resource.Error, e);
            }
            catch (Exception e)
            {
                _BackgroundWorker.CancelAsync();
                currentTestInProgress = _TestQueue.Peek();
                currentTestInProgress.Stop();
                currentTestInProgress.Join();
                if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
                    Thread.ResetAbort();
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow stressErrorWindow = new ErrorWindow("Error in Intel(R) Stress Test helper thread.", e);
                stressErrorWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Join waits until the manager's catch block has stopped the current test. Clearing the
        /// field makes a second call do nothing.
        /// </summary>
        private void EnsureTestThreadClosed()
        {
            if (null != _TestManagerThread)
            {
                _TestManagerThread.Abort();
                _TestManagerThread.Join();
                _TestManagerThread = null;
            }
        }

        /// <summary>
        /// This changes only the button text and stops nothing.
        /// </summary>
        private void AbortButton_SimulatedClick()
        {
            Update(AbortButton, "Close");
        }

        /// <summary>
        /// The first click, while the button reads "Abort", stops the tests and relabels the
        /// button. A later click, reading "Close", closes the window.
        /// </summary>
        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            EnsureTestThreadClosed();
            if(AbortButton.Content.ToString() == "Abort")
            {
                AbortButton_SimulatedClick();
                return;
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// These setters serve as Dispatcher.Invoke targets for the worker and manager threads.
        /// </summary>
        private void Update(Label l, string s)
        {
            l.Content = s;
        }

        private void Update(Button b, string s)
        {
            b.Content = s;
        }

        private void UpdateTextBlock(TextBlock tb, string s)
        {
            tb.Text = s;
        }

        /// <summary>
        /// This is called from the worker and manager threads. Each Dispatcher.Invoke blocks until
        /// the UI thread has applied the text.
        /// </summary>
        private void UpdateStressTestStatus(StressTestWrapper.IStressTest currentStressTest, bool isTestInProgress, bool isAbortInProgress, bool isAborted)
        {
            // A test that has not been started yet has no entry, so nothing is shown for it.
            lock (_TestStartDictionary)
            {
                if(!_TestStartDictionary.ContainsKey(currentStressTest))
                {
                    return;
                }
            }

            DateTime currentTestTime = DateTime.Now;
            TimeSpan timeElapsed = currentTestTime.Subtract(_StartDateTime);
            // Remaining time is measured against the requested total, not the rounded-up per-test
            // shares, and is clamped to zero once passed.
            DateTime totalTestEndTime = _StartDateTime.Add(_TestDuration);
            TimeSpan timeRemaining = totalTestEndTime.Subtract(DateTime.Now);
            if(timeRemaining.TotalSeconds < 0)
            {
                timeRemaining = new TimeSpan();
            }
            tbTimeElapsed.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateTextBlockCallback(this.UpdateTextBlock), tbTimeElapsed, new object[] { AutoTuneSummary.TimeSpanToString(timeElapsed) });
            tbTimeRemaining.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateTextBlockCallback(this.UpdateTextBlock), tbTimeRemaining, new object[] { AutoTuneSummary.TimeSpanToString(timeRemaining) });

            DateTime currentTestStartTime;
            DateTime currentTestExpectedEndTime;
            lock (_TestStartDictionary)
            {
                object[] currentTestStartInfo = _TestStartDictionary[currentStressTest];
                currentTestStartTime = (DateTime)(currentTestStartInfo[0]);
                currentTestExpectedEndTime = (DateTime)(currentTestStartInfo[1]);
            }
            TimeSpan currentTimeEllapsed = DateTime.Now - currentTestStartTime;
            TimeSpan currentDuration = currentTestExpectedEndTime - currentTestStartTime;
            // For example, 4 minutes into an 8-minute test gives 50. Time past the expected end
            // caps the value at 100.
            double percent = Math.Min(100.0, Convert.ToDouble((currentTimeEllapsed.TotalSeconds / currentDuration.TotalSeconds) * 100));
            string strCurrentStatus;
            if (isAbortInProgress)
                strCurrentStatus = String.Format("{0} ({1:F0}%)", "Aborting...", percent);
            else if (isAborted)
                strCurrentStatus = String.Format("{0} ({1:F0}%)", "Aborted", percent);
            else if (100.0 == percent && !isTestInProgress)
                strCurrentStatus = String.Format("{0} ({1:F0}%)", (currentStressTest.TestSuccess ? "Passed" : "Failed"), percent);
            else
                strCurrentStatus = String.Format("{0} ({1:F0}%)", "In Progress", percent);
            // Any test that is not the memory test updates the processor label.
            Label currentLabelToUpdate = ((currentStressTest is StressTestWrapper.StressTestMemory) ? lblMemoryTestResult : lblCpuTestResult);
            if (null != currentLabelToUpdate)
            {
                currentLabelToUpdate.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateLabelCallback(this.Update), currentLabelToUpdate, new object[] { strCurrentStatus });
            }
        }
        #endregion

        #region VariableDefinition
        private DateTime _StartDateTime;
        /// <summary>
        /// This maps each started test to a boxed pair of its start and expected end DateTime. Both
        /// threads lock it.
        /// </summary>
        private System.Collections.Generic.Dictionary<object, object[]> _TestStartDictionary;

        private TimeSpan _TestDuration;
        /// <summary>
        /// The head of the queue is the running test. Its entry is removed only after the test has
        /// been joined.
        /// </summary>
        private System.Collections.Generic.Queue<StressTestWrapper.IStressTest> _TestQueue;
        private int _TotalTests;
        /// <summary>
        /// Null when no manager thread is running, which EnsureTestThreadClosed checks.
        /// </summary>
        private Thread _TestManagerThread;

        private DateTime StartTestDateTime
        {
            get
            {
                return _StartDateTime;
            }
        }

        private DateTime EndTestDateTime
        {
            get
            {
                return _StartDateTime + _TestDuration;
            }
        }

        private BackgroundWorker _BackgroundWorker;
        #endregion


#region Delegates
        /// <summary>
        /// These delegate types match the Update overloads so they can be passed to
        /// Dispatcher.Invoke.
        /// </summary>
        public delegate void UpdateDelegate();

        public delegate void UpdateButtonCallback(Button b, string s);
        public delegate void UpdateTextBlockCallback(TextBlock tb, string s);
        public delegate void UpdateLabelCallback(Label l, string s);
#endregion
    }
}
