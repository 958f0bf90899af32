/*
 * Adapts a MonitorDelegate callback into an IObserver so it can be subscribed to an observable.
 * Both Notify overloads forward to the delegate given at construction, and the overload without
 * values passes null as the list, so the delegate must accept null.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Adapters
{
    public class ObserverCallbackAdapter:IObserver
    {
        #region IObserver Members

        MonitorDelegate _MonitorDelegate = null;

        public ObserverCallbackAdapter(string name, MonitorDelegate d)
        {
            Name = name;
            _MonitorDelegate = d;
        }

        #endregion

        #region IObserver Members

        public string Name
        {
            get;
            set;
        }

        public void Notify(IObservable o)
        {
            _MonitorDelegate(o, null);
        }

        public void Notify(IObservable o, IList<IValue> valueList)
        {
            _MonitorDelegate(o,valueList);
        }
        #endregion
    }
}
