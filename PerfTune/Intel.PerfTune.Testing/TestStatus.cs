using System;

using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Testing
{
    /// <summary>
    /// This class serves as a remotable state object that gets passed back to the 
    /// user from a call the asynchronously starts the test process.  It is assumed
    /// that only the MarshalByRefObject interface in this class will ever be
    /// remoted.  However, the ITestUpdate interface must also be inherited
    /// in this class.
    /// </summary>
    sealed class TestStatus : MarshalByRefObject, ITestStatus, ITestUpdate
    {
        private object synchLock = new object();

        /// <summary>
        /// Every status starts as Running, and completion moves it once to Completed, Canceled or
        /// Failed.
        /// </summary>
        public TestStatus(TestID test, string userState)
        {
            this.Test = test;
            this.UserState = userState;
            this.State = TestState.Running;
        }

        public TestID Test { get; private set; }

        public string UserState { get; private set; }

        public TestState State { get; private set; }

        public string Status { get; private set; }

        public double ProgressPercentage { get; private set; }

        [System.Security.Permissions.SecurityPermission(
    System.Security.Permissions.SecurityAction.LinkDemand, 
    Flags=System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // This method is used to ensure that this objects lifetime is allowed to be 
            // infinite.  Returning null causes .Net to use an infinite lease.
            return null;
        }

        public void SignalTestCompletion(TestCompletedEventArgs args)
        {
            lock (synchLock)
            {
                // A second completion signal throws and keeps the first result.
                if (this.State != TestState.Running)
                {
                    throw new InvalidOperationException("Test has already been signaled as completed.");
                }

                this.Status = args.Result;

                // Pass is checked before Cancelled, so a passing result counts as Completed even
                // if flagged cancelled. Only a pass forces progress to 100; failed and cancelled
                // runs keep the last reported percentage.
                if (args.Pass)
                {
                    this.State = TestState.Completed;
                    this.ProgressPercentage = (double)100.0;
                }
                else if (args.Cancelled)
                {
                    this.State = TestState.Canceled;
                }
                else
                {
                    this.State = TestState.Failed;
                }
            }
        }

        public void SignalTestProgressChanged(TestProgressChangedEventArgs args)
        {
            // There is no state check here, so an update reaching this object after completion
            // still overwrites progress and status.
            lock (synchLock)
            {
                this.ProgressPercentage = args.ProgressPercentage;
                this.Status = args.Status;
            }
        }
    }
}
