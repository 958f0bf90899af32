/*
 * Copies one tuning-time estimate from the remoting boundary into the local ITuningTime. The ID
 * becomes a string, the low and high estimate spans are kept as given, and the metadata goes into
 * a new dictionary that does not follow later changes to the source.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    class TuningTime : ITuningTime
    {
        #region ITuningTime Members

        public TuningTime(Intel.PerfTune.RemotingBoundary2.ITuningTime tuningTime)
        {
            this.ID = tuningTime.ID.ToString();
            this.LowEstimate = tuningTime.LowEstimate;
            this.HighEstimate = tuningTime.HighEstimate;
            this.Metadata = new Dictionary<string, string>(tuningTime.Metadata);
        }

        public string ID
        {
            get;
            private set;
        }

        public TimeSpan LowEstimate
        {
            get;
            private set;
        }

        public TimeSpan HighEstimate
        {
            get;
            private set;
        }

        public IDictionary<string, string> Metadata
        {
            get;
            private set;
        }

        #endregion
    }
}
