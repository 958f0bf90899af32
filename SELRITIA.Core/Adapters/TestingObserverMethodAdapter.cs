/*
 * Wraps a TestStatusDelegate so it can be registered as an ITestingObserver. Each Notify call
 * passes its observable and status straight to that delegate.
 */
using System;
using Tuning = Intel.SELRITIA.Tuning;

namespace Intel.SELRITIA.Adapters
{
    public class TestingObserverMethodAdapter : Tuning.ITestingObserver
    {
        TestStatusDelegate _Delegate;

        public TestingObserverMethodAdapter(TestStatusDelegate d)
        {
            _Delegate = d;
        }

        #region ITestingObserver
        public void Notify(IObservable o, Tuning.ITestStatus status)
        {
            _Delegate(o, status);
        }
        #endregion
    }
}
