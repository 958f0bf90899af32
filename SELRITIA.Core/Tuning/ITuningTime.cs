/*
 * A tuning duration option with an ID, metadata, and a low-to-high estimate of its length.
 */
using System;
using System.Collections.Generic;
namespace Intel.SELRITIA.Tuning
{


    public interface ITuningTime
    {
        string ID { get; }
        TimeSpan LowEstimate { get; }
        TimeSpan HighEstimate { get; }
        IDictionary<String, String> Metadata { get; }
    }

}
