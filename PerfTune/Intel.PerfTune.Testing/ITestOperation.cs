using System;
using System.Collections.Generic;

using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Testing
{
    /// <summary>
    /// This interface describes the interface between the TestManager and the concrete test instances.
    /// </summary>
    internal interface ITestOperation
    {
        /// <summary>
        /// This method is called by the test Manager when initializing the test operation for execution.
        /// This method will be called before any executions are started.
        /// </summary>
        void Configure(string userState, TimeSpan? runTime, IDictionary<ParamID, ValueID> config);

        /// <summary>
        /// This method is called to start the asynchronous execution of the test.
        /// </summary>
        void Start();

        /// <summary>
        /// This method is called to cancel the execution of a test.
        /// </summary>
        void Cancel();

        /// <summary>
        /// This method will block and wait for a running test to complete.
        /// </summary>
        void Join();

        /// <summary>
        /// True only when the last run exited with an accepted return value and ran at least its
        /// run time less the exit margin. It is false during a run and after a cancel or error.
        /// </summary>
        bool TestSuccess { get; }

        /// <summary>
        /// True when the last run ended on its own without an error, whether or not it passed.
        /// Start resets it to false.
        /// </summary>
        bool TestCompleted { get; }

        /// <summary>
        /// This property will be set when the ITestOperation instance is created by a test implementor
        /// and must be fully initialized by the end of the constructor for the class.
        /// </summary>
        ITest TestData { get; }     
    }
}
