/*
 * A tuning observer tied to one category, with an optional value and an error callback.
 */
using System;
using Intel.SELRITIA;

namespace Intel.SELRITIA.Tuning
{
    public interface ITuningObserver : IObserver
    {
        string CategoryName { get; }

        decimal? Value { get; }

        void NotifyError(string s);
    }
}
