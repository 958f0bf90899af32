/*
 * Copies an auto-tune script from the remoting boundary into local types, reading everything once
 * in the constructor. Its ID becomes a string and its metadata is copied into a new dictionary.
 * Each tuning time and voltage specification is wrapped in the local TuningTime or
 * VoltageSpecification, in the source order.
 */
using System.Collections.Generic;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    class AutoTuneScript : IAutoTuneScript
    {
        private Intel.PerfTune.RemotingBoundary2.IAutoTune _AutoTune;

        #region IAutoTuneScript Members

        public AutoTuneScript(Intel.PerfTune.RemotingBoundary2.IAutoTune autoTune)
        {
            _AutoTune = autoTune;

            this.ID = autoTune.ID.ToString();
            // Taking a copy means later changes to the source metadata do not show through this
            // object.
            this.Metadata = new Dictionary<string, string>(autoTune.Metadata);

            TuningTimeList = new List<ITuningTime>();
            VoltageSpecificationList = new List<IVoltageSpecification>();

            foreach (Intel.PerfTune.RemotingBoundary2.ITuningTime tuningTime in autoTune.TuningTimes)
            {
                TuningTimeList.Add(new TuningTime(tuningTime));
            }

            foreach (Intel.PerfTune.RemotingBoundary2.IVoltageSpecification voltageSpecification in autoTune.VoltageSpecifications)
            {
                VoltageSpecificationList.Add(new VoltageSpecification(voltageSpecification));
            }
        }

        public string ID
        {
            get;
            private set;
        }

        public IList<ITuningTime> TuningTimeList
        {
            get;
            private set;
        }

        public IDictionary<string, string> Metadata
        {
            get;
            private set;
        }

        public IList<IVoltageSpecification> VoltageSpecificationList
        {
            get;
            private set;
        }

        #endregion
    }
}
