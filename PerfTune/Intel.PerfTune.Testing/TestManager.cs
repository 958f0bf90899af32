/*
 * Runs the stress tests behind a remotable interface. It holds one ITestOperation per TestID,
 * starts a run under a user state the caller chooses or one generated here, and passes each test's
 * progress and completion on to that run's TestStatus and to subscribed event handlers. Three
 * dictionaries share m_Lock: available tests by TestID, the in-flight run for each TestID, and
 * every run started, keyed by user state. TestAsync enters a run in the last two, and completion
 * removes it only from the running map, so its status can still be looked up by user state
 * afterwards.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Timers;

using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

namespace Intel.PerfTune.Testing
{
    /// <summary>
    /// Implements ITestUpdate itself, so each test operation reports back to this manager, which
    /// hands the call on to the matching TestStatus.
    /// </summary>
    public sealed class TestManager : MarshalByRefObject, ITesting, ITestUpdate
    {
        private SafeRemotingEventingHandler<TestCompletedEventArgs> TestCompletedEventHandler
                        = new SafeRemotingEventingHandler<TestCompletedEventArgs>();

        private SafeRemotingEventingHandler<TestProgressChangedEventArgs> TestProgressChangedEventHandler
                        = new SafeRemotingEventingHandler<TestProgressChangedEventArgs>();

        private object m_Lock = new object();
        /// <summary>
        /// Filled only by the constructor and keyed by each test's TestData.ID, so two tests with
        /// the same ID would make Dictionary.Add throw.
        /// </summary>
        private Dictionary<TestID, ITestOperation> m_AvailableTests = new Dictionary<TestID, ITestOperation>();
        /// <summary>
        /// Holds at most one status per TestID, which keeps a test kind from running twice at once;
        /// the entry goes when that test signals completion.
        /// </summary>
        private Dictionary<TestID, TestStatus> m_RunningTests = new Dictionary<TestID, TestStatus>();
        /// <summary>
        /// Keyed by user state; entries are added in TestAsync and removed only when configuration
        /// or start fails, so finished runs stay here.
        /// </summary>
        private Dictionary<string, TestStatus> m_ActiveTests = new Dictionary<string, TestStatus>();


        /// <summary>
        /// This constructor is used to intialize any collections that this class maintains
        /// with the available process or processes that can run and/or have been loaded.
        /// </summary>
        public TestManager()
        {
            this.AddAvailableTest(new TestPerfTuneCpu(this));
            this.AddAvailableTest(new TestPerfTuneMemory(this));
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // This method is used to ensure that this objects lifetime is allowed to be 
            // infinite.  Returning null causes .Net to use an infinite lease.
            return null;
        }

        private void AddAvailableTest(ITestOperation availableTest)
        {
            if (availableTest == null)
            {
                throw new ArgumentNullException("availableTest");
            }

            this.m_AvailableTests.Add(availableTest.TestData.ID, availableTest);
            Logger.Trace("Test marked as available: {0}", availableTest.TestData.ID.ToString());
        }

        /// <summary>
        /// Called with m_Lock held; it loops in case a new GUID string matches a user state already
        /// in m_ActiveTests.
        /// </summary>
        private string GenerateValidUserState()
        {
            string newUserState;

            do
            {
                newUserState = Guid.NewGuid().ToString();
            }
            while (this.m_ActiveTests.ContainsKey(newUserState));

            return newUserState;
        }

        /// <summary>
        /// Called from a test's run thread once it finishes. Removing the TestID frees that test
        /// kind for a new TestAsync, and the status is found by the user state the operation was
        /// configured with. The event is raised after the lock is released, so subscriber code does
        /// not run under m_Lock.
        /// </summary>
        void ITestUpdate.SignalTestCompletion(TestCompletedEventArgs args)
        {
            lock (this.m_Lock)
            {
                this.m_RunningTests.Remove(args.Test);
                this.m_ActiveTests[args.UserState].SignalTestCompletion(args);
            }

            this.TestCompletedEventHandler.Invoke(this, args);
        }

        /// <summary>
        /// Forwards to the status registered for this TestID, then raises the public event outside
        /// the lock.
        /// </summary>
        void ITestUpdate.SignalTestProgressChanged(TestProgressChangedEventArgs args)
        {
            lock (this.m_Lock)
            {
                this.m_RunningTests[args.Test].SignalTestProgressChanged(args);
            }

            this.TestProgressChangedEventHandler.Invoke(this, args);
        }

        IList<ITest> ITesting.Tests
        {
            get
            {
                IList<ITest> result = null;

                lock (this.m_Lock)
                {
                    result = (from v in m_AvailableTests
                              select v.Value.TestData).ToList();
                }

                return result;
            }
        }

        IList<string> ITesting.ActiveTestInstances
        {
            get
            {
                IList<string> result = null;

                lock (this.m_Lock)
                {
                    result = this.m_ActiveTests.Keys.ToList().AsReadOnly();
                }

                return result;
            }
        }

        IList<string> ITesting.RunningTestInstances
        {
            get
            {
                IList<string> result = null;

                lock (this.m_Lock)
                {
                    // Filters on the status's own state, which SignalTestCompletion moves off
                    // Running, so only runs still in progress are listed.
                    var runningTests = from ct in this.m_ActiveTests
                                       where ct.Value.State == TestState.Running
                                       select ct.Key;

                    result = runningTests.ToList().AsReadOnly();
                }

                return result;
            }
        }

        event EventHandler<TestCompletedEventArgs> ITesting.TestCompleted
        {
            add { this.TestCompletedEventHandler.EventHandler += value; }
            remove { this.TestCompletedEventHandler.EventHandler -= value; }
        }

        event EventHandler<TestProgressChangedEventArgs> ITesting.TestProgressChanged
        {
            add { this.TestProgressChangedEventHandler.EventHandler += value; }
            remove { this.TestProgressChangedEventHandler.EventHandler -= value; }
        }

        /// <summary>
        /// Configure and Start both run under m_Lock, so two callers cannot both pass the running
        /// check for the same TestID.
        /// </summary>
        ITestStatus ITesting.TestAsync(TestID test, string userState, TimeSpan? runTime,
                                       IDictionary<ParamID, ValueID> config)
        {
            TestStatus result = null;

            lock (this.m_Lock)
            {
                // A null user state gets a fresh GUID string, which the caller can read back from
                // the returned status.
                if (userState == null)
                {
                    userState = GenerateValidUserState();
                }

                if (this.m_ActiveTests.ContainsKey(userState))
                {
                    throw new ArgumentException("Specified user state is already in use.", "userState");
                }

                ITestOperation testOperation;
                if (this.m_AvailableTests.TryGetValue(test, out testOperation))
                {
                    if (!m_RunningTests.ContainsKey(test))
                    {                    
                        try
                        {
                            // The status is registered in both maps before Configure and Start, so
                            // the completion callback from the new run thread finds its entries;
                            // that callback waits on m_Lock until this method returns.
                            result = new TestStatus(test, userState);
                            this.m_RunningTests.Add(test, result);
                            this.m_ActiveTests.Add(userState, result);

                            Logger.Trace("Configuring test {0} with identifier {1}", test.ToString(), userState);
                            // The shown tests throw here for a null or zero run time; otherwise
                            // the operation keeps the user state and run time for the Start that
                            // follows.
                            testOperation.Configure(userState, runTime, config);

                            Logger.Trace("Starting test {0} with identifier {1}", test.ToString(), userState);
                            // Start only launches the run thread and returns. Checks such as
                            // whether the executable exists run on that thread, so a failure there
                            // arrives later as a failed completion, not as an exception here.
                            testOperation.Start();                            
                        }
                        catch (Exception ex)
                        {
                            // Undoes both registrations so the TestID and user state can be used
                            // again, then wraps the cause.
                            this.m_RunningTests.Remove(test);
                            this.m_ActiveTests.Remove(userState);
                            Logger.Trace("Error during test configuration or start. Exception as follows: {0}", ex.ToString());
                            throw new System.InvalidOperationException("Error during test configuration or start.", ex);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("Test is already running.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("Unrecognized TestID");
                }
            }


            return result;
        }

        ITestStatus ITesting.GetTestStatus(string userState)
        {
            TestStatus result = null;

            lock (this.m_Lock)
            {
               // Finished runs are still found here, so this also reports final states such as
               // Completed, Failed or Canceled.
               if (!this.m_ActiveTests.TryGetValue(userState, out result))
               {
                   throw new ArgumentException("Provided user state does not correspond to an active test.", "userState");
               }
            }

            return result;            
        }

        /// <summary>
        /// Only asks the test to stop: Cancel sets a flag that the run thread polls. That thread
        /// then kills the process and reports completion with the canceled flag set; the success
        /// check is skipped on a requested stop, so TestStatus records Canceled.
        /// </summary>
        void ITesting.CancelAsync(string userState)
        {
            lock (this.m_Lock)
            {
                TestStatus status;

                if (this.m_ActiveTests.TryGetValue(userState, out status))
                {
                    ITestOperation availTest;

                    // This shouldn't happen, technically, since both dictionaries should always have the
                    // same keys.
                    if (this.m_AvailableTests.TryGetValue(status.Test, out availTest))
                    {
                        // Checked by TestID and by identity, so a newer run of the same kind under
                        // another user state is not taken for the run behind this user state.
                        TestStatus running;
                        if (this.m_RunningTests.TryGetValue(status.Test, out running) && object.ReferenceEquals(running, status))
                        {
                            Logger.Trace("Canceling test {0} with identifier {1}", availTest.TestData.ID.ToString(), userState);                       
                            availTest.Cancel();
                        }
                        else
                        {
                            throw new System.InvalidOperationException("Test is not running.");
                        }
                    }
                    else
                    {
                        Logger.TraceError("A test was in the active test collection where the test identifier was no longer in the available test collection.");
                        throw new System.InvalidOperationException("Unrecognized test type identifier.");
                    }
                }
                else
                {
                    throw new System.InvalidOperationException("Unrecognized user-state identifier.");
                }
            }
        }
    }

}
