using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// Starts and stops tests and reports their status.
    /// </summary>
    public interface ITestingManager
    {
        /// <summary>
        /// List of tests that can be executed.
        /// </summary>
        IList<ITest> Tests { get; }

        /// <summary>
        /// Get test status
        /// </summary>
        /// <param name="testState">test state</param>
        /// <returns></returns>
        ITestStatus GetTestStatus(string testState);

        /// <summary>
        /// List of tests that are currently running.
        /// </summary>
        IList<string> RunningTestInstances { get; }

        /// <summary>
        /// Start the specified test
        /// </summary>
        /// <param name="o">Test Observer</param>
        /// <param name="testID">Test to run</param>
        /// <param name="testDuration">test duration</param>
        /// <param name="configuration">test configuration</param>
        void Start(ITestingObserver o, String testID, TimeSpan testDuration, IDictionary<String,String> configuration);

        /// <summary>
        /// Stop the specified test
        /// </summary>
        /// <param name="o">Observer</param>
        /// <param name="testID">Test to cancel</param>
        void Stop(ITestingObserver o, String testID);
    }
}
