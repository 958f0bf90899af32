/*
 * A single auto-tune log entry: when it happened, its Author identifiers, and its message text.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Tuning
{
    public interface IAutoTuneLogItem
    {
        /// <summary>
        /// DateTime of event
        /// </summary>
        DateTime Timestamp { get; }
        IList<uint> Author { get; }
        string Text { get; }
    }
}
