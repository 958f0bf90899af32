/*
 * Gives monitoring data the same IObservable contract that ITuningManager inherits, so callers
 * look up values by string key and subscribe or unsubscribe observers per key through one
 * interface.
 */
using System;
using Intel.SELRITIA.Adapters;


namespace Intel.SELRITIA.Monitoring
{
    public class MonitorCollection : IObservable
    {
        #region [IObservable Implementations]

        public bool HasValue(string s)
        {
            throw new NotImplementedException();
        }

        public IValue GetValue(string s)
        {
            throw new NotImplementedException();
        }

        public void Subscribe(string s, IObserver o)
        {
            throw new NotImplementedException();
        }

        public void Unsubscribe(string s, IObserver o)
        {
            throw new NotImplementedException();
        }

        public void UnsubscribeAll()
        {
            throw new NotImplementedException();
        }

        #endregion
    }

}
