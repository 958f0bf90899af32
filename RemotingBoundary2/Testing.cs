/*
 * Describes the testing service: its tests and their parameters, and asynchronous runs, each keyed
 * by the caller's user-state string. A caller starts a run with TestAsync under a user state. It
 * then follows the run through GetTestStatus or the progress and completion events, and can stop
 * it with CancelAsync under the same string. The status and event-args types carry the test id and
 * user state, so a handler can tell which run a report belongs to.
 */
using System;
using System.Collections.Generic;

namespace Intel.PerfTune.RemotingBoundary2
{
    public interface ITesting
    {
        IList<ITest> Tests { get; }

        /// <summary>
        /// The user states of the runs the server still knows.
        /// </summary>
        IList<string> ActiveTestInstances { get; }

        IList<string> RunningTestInstances { get; }

        /// <summary>
        /// runTime may be null; the userState given here is the key that GetTestStatus and
        /// CancelAsync take later.
        /// </summary>
        ITestStatus TestAsync(TestID test, string userState, TimeSpan? runTime, IDictionary<ParamID, ValueID> config);

        ITestStatus GetTestStatus(string userState);

        void CancelAsync(string userState);

        event EventHandler<TestCompletedEventArgs> TestCompleted;

        event EventHandler<TestProgressChangedEventArgs> TestProgressChanged;
    }

    public interface ITest
    {
        TestID ID { get; }

        IDictionary<string, string> Metadata { get; }

        ITestConfiguration Configuration { get; }
    }

    /// <summary>
    /// The parameters a test takes.
    /// </summary>
    public interface ITestConfiguration
    {
        IEnumerable<IConfigParam> GetSettings(string path, int depth);
    }

    public interface IConfigParam
    {
        ParamID ID { get; }

        string Value { get; }
    }

    /// <summary>
    /// A test's description.
    /// </summary>
    [Serializable]
    public class TestData : ITest
    {
        /// <summary>
        /// These properties have setters and no constructor fills them, so Metadata and
        /// Configuration stay null until assigned.
        /// </summary>
        public TestID ID { get; set; }

        /// <summary>
        /// Category is not part of ITest; a client reaches it only through this type.
        /// </summary>
        public ICategory Category { get; set; }

        public IDictionary<string, string> Metadata { get; set; }

        public ITestConfiguration Configuration { get; set; }
    }

    public enum TestState
    {
        Running,
        Completed,
        Canceled,
        Failed
    }

    public interface ITestStatus
    {
        TestID Test { get; }

        string UserState { get; }

        TestState State { get; }

        string Status { get; }

        double ProgressPercentage { get; }
    }

    /// <summary>
    /// Serializable, so a handler across the boundary gets a copy of each progress report.
    /// </summary>
    [Serializable]
    public class TestProgressChangedEventArgs : EventArgs
    {
        public TestProgressChangedEventArgs(TestID test, string userState, string status, double progressPercentage)
        {
            Test = test;
            UserState = userState;
            Status = status;
            ProgressPercentage = progressPercentage;
        }

        public TestID Test { get; private set; }

        public string UserState { get; private set; }

        public string Status { get; private set; }

        public double ProgressPercentage { get; private set; }
    }

    [Serializable]
    public class TestCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Pass and cancelled are separate flags, and Error is left for the caller to set
        /// afterwards.
        /// </summary>
        public TestCompletedEventArgs(TestID test, string userState, bool pass, string result, bool cancelled)
        {
            Test = test;
            UserState = userState;
            Pass = pass;
            Result = result;
            Cancelled = cancelled;
        }

        public TestID Test { get; private set; }

        public string UserState { get; private set; }

        public bool Pass { get; private set; }

        public string Result { get; private set; }

        /// <summary>
        /// The constructor does not set this, so it stays null unless the sender assigns it before
        /// raising the event.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// What made the run fail, when it did not just fail its check.
        /// </summary>
        public Exception Error { get; set; }
    }
}
