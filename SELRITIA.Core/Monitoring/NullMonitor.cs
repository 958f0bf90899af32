/*
 * Answers every monitor query with a fixed zero reading and ignores subscriptions, so observers
 * registered here are never notified.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Monitoring
{
    public class NullMonitor : IObservable
    {
        #region IObservable Members

        bool IObservable.HasValue(string s)
        {
            return true;
        }

        IValue IObservable.GetValue(string s)
        {
            // A new dictionary and value are built on each call, so a caller that changes the
            // metadata affects no other caller. Every name gets the same zero value with an empty
            // name.
            IDictionary<string, string> metadata = new Dictionary<string, string>();
            metadata["Min"] = "0.0";
            metadata["Max"] = "0.0";
            metadata["LowWarning"] = "0.0";
            metadata["HighWarning"] = "0.0";
            metadata["LowDanger"] = "0.0";
            metadata["HighDanger"] = "0.0";
            metadata["Units"] = "F";

            return new MonitorValue(string.Empty, metadata, 0.0M);
        }

        void IObservable.Subscribe(string s, IObserver o)
        {
        }

        void IObservable.Unsubscribe(string s, IObserver o)
        {
        }

        void IObservable.UnsubscribeAll()
        {
        }

        #endregion
    }
}
