/*
 * A string-keyed observer pattern: an IObservable reports and returns values by key and manages
 * per-key subscriptions, and an IObserver is notified with the source, optionally with a list of
 * values.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA
{
    public interface IObservable
    {
        bool HasValue(string s);
        
        IValue GetValue(string s);

        void Subscribe(string s, IObserver o);

        void Unsubscribe(string s, IObserver o);

        void UnsubscribeAll();
    }

    public interface IObserver
    {
        string Name { get; }

        void Notify(IObservable o);

        void Notify(IObservable o, IList<IValue> valueList);
    }
}
