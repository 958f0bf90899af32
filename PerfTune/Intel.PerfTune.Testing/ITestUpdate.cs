using System.CodeDom;

using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Testing
{
    /// <summary>
    /// This interface defines the methods that will be required by a concrete
    /// test instance implementation.  These methods will be called at various stages
    /// of the test execution and are done through an interface to allow for a relaxation
    /// of the levels of dependency in these subassemblies.  
    /// </summary>
    /// <remarks>
    /// Worker thread starvation can occur when while this interface is used in the thread
    /// context of an asynchronous running test instance and a client simultaneously issues
    /// an call on the testing interface to cancel that same test instance.
    /// In order to prevent stravation for too long 
    /// the callees of the methods of this interface should return quickly.
    /// The process of confirming test completion should be done asynchronously...
    /// </remarks>
    internal interface ITestUpdate
    {
        /// <summary>
        /// Called once per run from the worker thread while the test's own lock is held, so it
        /// should return quickly.
        /// </summary>
        void SignalTestCompletion(TestCompletedEventArgs args);
        /// <summary>
        /// Called from the worker thread about once per progress interval while the process is
        /// running.
        /// </summary>
        void SignalTestProgressChanged(TestProgressChangedEventArgs args);
    }
}
