using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.ServerUtilities;
using Intel.Utilities;

namespace Intel.PerfTune.Testing
{
    /// <summary>
    /// Provides a mechanism for invoking 'external' tests.
    /// </summary>
    abstract class AbstractTestExternal : ITestOperation, IDisposable
    {
        /// <summary>
        /// When set, the process is killed once run time plus init time has passed instead of being
        /// left to exit on its own.
        /// </summary>
        protected bool m_RequiresClosing = false;
        protected string m_TestExecPath = null;
        protected string m_TestExecArgs = null;

        // ExitMargin is a measure of how long an external tests will be allowed to 
        // exit early before coverage will be determined to have failed...
        protected uint m_ExitMargin = 0;
        protected int m_ExpectedReturn = 0;
        protected TestData m_TestData = null;
        protected bool m_IgnoreReturnValue = false;
        protected string m_UserState = null;
        protected ITestUpdate m_TestUpdate = null;

        private Process m_TestProcess = null;
        private Thread m_RunThread = null;
        private bool m_StopRequested = false;
        private bool m_Successfull = false;
        private bool m_Completed = false;
        private bool m_Disposed = false;
        /// <summary>
        /// Zero disables progress reports.
        /// </summary>
        protected TimeSpan m_ProgressUpdateInterval;
        private DateTime m_NextProgressUpdate;

        public abstract void Configure(string userState, TimeSpan? runTime, IDictionary<ParamID, ValueID> config);
        /// <summary>
        /// Set by Configure. It must be non-zero before Start, or the worker fails validation and
        /// reports a failed run.
        /// </summary>
        protected TimeSpan m_RunTime = TimeSpan.Zero;
        
        protected TimeSpan m_InitTime = TimeSpan.Zero;

        private ManualResetEvent m_Synch = new ManualResetEvent(false);
        private object m_Lock = new object();

        protected AbstractTestExternal(ITestUpdate testUpdate)
        {
            this.m_TestUpdate = testUpdate;
        }

        ~AbstractTestExternal()
        {
            Dispose(false);
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing && m_TestProcess != null)
                {
                    m_TestProcess.Dispose();
                    m_TestProcess = null;
                }

                if (m_Synch != null)
                {
                    m_Synch.Close();
                    m_Synch = null;
                }

                m_Disposed = true;
            }
        }

        /// <summary>
        /// Retrieve the physical path of the PerfTune Core process.
        /// </summary>
        protected static string PathToExecutingAssembly
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// Ensures that the properties of the test derived classes are correct for some 
        /// basic directives.  There are cases where the properties of a test cannot
        /// be set together in such a way that the test can run only because of the nature
        /// in which these properties are interpreted in this class.
        /// </summary>
        private void EnforceValidInputParameters()
        {
            if (!File.Exists(this.m_TestExecPath))
            {
                throw new InvalidOperationException("Test executable path is not pointing at an existing file.");
            }

            if (this.m_RunTime.Equals(TimeSpan.Zero))
            {
                throw new InvalidOperationException("m_RunTime cannot be Zero.");
            }

            // A killed process has no meaningful exit code, so its return value must be ignored.
            // Because the kill only comes after run time plus init time, the run is never short
            // and no exit margin applies.
            if (this.m_RequiresClosing)
            {
                if (!m_IgnoreReturnValue)
                {
                    throw new InvalidOperationException("Tests that have m_RequiresClosing set cannot have m_IgnoreReturnValue set to false.");
                }

                if (this.m_ExitMargin != 0)
                {
                    throw new InvalidOperationException("Tests that have m_RequiresClosing should have m_ExitMargin set to zero.");
                }
            }                        
        }

        /// <summary>
        /// This method is called by the running thread to indicate that some external
        /// agency is asking for a current progress status update.
        /// </summary>
        protected virtual void OnProgressUpdateTick(DateTime processStarted)
        {
            if (this.m_TestUpdate != null && this.m_RunTime != TimeSpan.Zero)
            {
                // Computing the elapsed time like this could increment slightly between all of
                // the various hosting threads call to this method.
                TimeSpan elapsedTime = DateTime.Now - processStarted;
                // For example, 15 s elapsed of a 60 s run gives 25. Elapsed time counts from
                // process start and includes init time, so it can pass 100 and is clamped.
                double percentCompleted = Convert.ToDouble((elapsedTime.TotalSeconds / this.m_RunTime.TotalSeconds) * 100.0);

                if (percentCompleted > (double)100.0)
                {
                    percentCompleted = (double)100.0;
                }

                TestProgressChangedEventArgs args = new TestProgressChangedEventArgs(this.m_TestData.ID, 
                                                                                     this.m_UserState, 
                                                                                     null, 
                                                                                     percentCompleted);

                this.m_TestUpdate.SignalTestProgressChanged(args);               
            }
        }

        protected virtual void OnTestCompletion(bool testPassed, bool testCanceled)
        {
            if (this.m_TestUpdate != null)
            {
                TestCompletedEventArgs args = new TestCompletedEventArgs(this.m_TestData.ID, 
                                                                         this.m_UserState, testPassed, null,
                                                                         testCanceled);

                this.m_TestUpdate.SignalTestCompletion(args);
            }           
        }

        /// <summary>
        /// This method is called by the running thread as soon as its executed.  The correctness
        /// of critical members is ensured, and communication with the underlying process
        /// is started.
        /// </summary>
        private void ThreadProc_Start()
        {
            // Runs on the worker thread. Any exception from validation, process start or the run
            // itself is logged and becomes a failed completion in finally; it is never thrown to
            // Start's caller.
            try
            {
                // This is critical to ensuring proper behavior over asynchronous execution 
                // of the test.
                EnforceValidInputParameters();
                m_NextProgressUpdate = DateTime.Now + m_ProgressUpdateInterval;
                Logger.Trace("Registering for sleep coverage during stress test");
                SleepInterface.RegisterForSleepCoverage(this);

                Logger.Trace("Starting external stress test.");

                this.m_TestProcess = new Process();
                this.m_TestProcess.StartInfo.FileName = this.m_TestExecPath;
                this.m_TestProcess.StartInfo.Arguments = this.m_TestExecArgs;

                this.m_TestProcess.Start();

                while (!m_TestProcess.HasExited)
                {
                    // Even if this tests are never queried for progress, we need to 
                    // ensure that we keep track of expected completion...
                    if (this.m_ProgressUpdateInterval != TimeSpan.Zero && DateTime.Now >= m_NextProgressUpdate)
                    {
                        // Progress is measured from the process start time, not from when this
                        // thread started.
                        OnProgressUpdateTick(this.m_TestProcess.StartTime);
                        m_NextProgressUpdate = DateTime.Now + m_ProgressUpdateInterval;
                    }

                    if (m_StopRequested)
                    {
                        // Killed on cancel. m_StopRequested then makes the completion report
                        // cancelled and not passed.
                        m_TestProcess.Kill();
                        break;
                    }

                    if (m_RequiresClosing)
                    {
                        // With a 60 s run time and 3 s init time, the process is killed once 63 s
                        // have passed since it started.
                        if (DateTime.Now - this.m_TestProcess.StartTime >= (m_RunTime + this.m_InitTime))
                        {
                            this.m_TestProcess.Kill();
                            break;
                        }
                    }

                    Thread.Sleep(0);
                }

                // Waits for the killed or exited process so ExitTime and ExitCode can be read.
                this.m_TestProcess.WaitForExit();

                lock (m_Lock)
                {
                    // A cancelled run leaves both m_Completed and m_Successfull false.
                    if (!m_StopRequested)
                    {
                        TimeSpan actualRunTime = this.m_TestProcess.ExitTime - this.m_TestProcess.StartTime;
                        this.m_Completed = true;

                        if (m_IgnoreReturnValue
                                      || this.m_TestProcess.ExitCode == this.m_ExpectedReturn)
                        {
                            // Passes when the process ran no more than m_ExitMargin seconds short
                            // of the run time. With a 60 s run time and a margin of 5, an exit
                            // after 56 s gives 1 and passes, while 54 s gives -1 and fails.
                            if ((actualRunTime.TotalSeconds - m_RunTime.TotalSeconds
                                                         + this.m_ExitMargin) >= 0.0)
                            {
                                this.m_Successfull = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError("Exception caught while running external stress test: {0}", ex.ToString());
                // An error counts as a failure, and as cancelled only if a stop had been
                // requested.
                this.m_Completed = false;
                this.m_Successfull = false;
            }
            finally
            {
                // Always reached, so every run reports completion exactly once. Clearing
                // m_RunThread under the lock lets Start be called again and makes a later Cancel
                // do nothing. m_Synch is set only after this block, so Join returns after
                // completion was reported and the process disposed.
                lock (this.m_Lock)
                {
                    Logger.Trace("Unregistering for sleep coverage after stress test");
                    SleepInterface.UnregisterForSleepCoverage(this);
                    Logger.Trace("Completed external testing. Completed = {0}, Successfull = {1}.", this.m_Completed.ToString(), this.m_Successfull.ToString());
                    this.OnTestCompletion(this.m_Successfull, this.m_StopRequested);
                    this.m_RunThread = null;

                    if (this.m_TestProcess != null)
                    {
                        this.m_TestProcess.Dispose();
                        this.m_TestProcess = null;
                    }
                }

                // Signal that we are finshed...
                this.m_Synch.Set();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException while a run thread exists. Otherwise it resets the
        /// outcome flags and the wait handle so the instance can be reused for a new run.
        /// </summary>
        public void Start()
        {
            lock (m_Lock)
            {
                if (this.m_RunThread == null)
                {
                    this.m_Successfull = false;
                    this.m_StopRequested = false;
                    this.m_Completed = false;
                    this.m_Synch.Reset();

                    this.m_RunThread = new Thread(ThreadProc_Start);                    
                    this.m_RunThread.Start();
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Block waiting for the active test to close.  This should only ever be called from a worker thread.
        /// </summary>
        public void Join()
        {

            // m_Synch starts unsignalled and Start resets it, so this blocks until the current or
            // next run finishes.
            this.m_Synch.WaitOne();
        }

        /// <summary>
        /// Only sets a flag that the worker polls; the worker kills the process. Does nothing when
        /// no run is in progress.
        /// </summary>
        public void Cancel()
        {
            lock (m_Lock)
            {
                if (this.m_RunThread != null)
                {
                    this.m_StopRequested = true;
                }
            }
        }

        public bool TestCompleted
        {
            get
            {
                return this.m_Completed;
            }
        }

        public bool TestSuccess
        {
            get
            {
                return this.m_Successfull;
            }
        }

        public ITest TestData
        {
            get
            { 
                return this.m_TestData; 
            }
        }
    }
}
