using System;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// Receives progress updates for a test started through ITestingManager.
    /// </summary>
    public interface ITestingObserver
    {
        /// <summary>
        /// An updated status has arrived for the test.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="s"></param>
        void Notify(IObservable o, ITestStatus s);
    }
}
