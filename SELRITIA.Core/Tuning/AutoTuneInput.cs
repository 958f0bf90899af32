/*
 * Wraps an auto-tune input from the remoting boundary as the local IAutoTuneInput. The constructor
 * turns its script, tuning time and voltage specification identifiers into strings once, and the
 * properties are not changed afterwards.
 */
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    class AutoTuneInput : IAutoTuneInput
    {
        private Intel.PerfTune.RemotingBoundary2.IAutoTuneInput _AutoTuneInput;

        #region IAutoTuneInput Members

        public AutoTuneInput(Intel.PerfTune.RemotingBoundary2.IAutoTuneInput autoTuneInput)
        {
            _AutoTuneInput = autoTuneInput;

            // A null argument fails here with a NullReferenceException, because the identifiers
            // are read immediately.
            this.ScriptID = autoTuneInput.ScriptIdentifier.ToString();
            this.TuningTimeID = autoTuneInput.TuningTimeSpecification.ToString();
            this.VoltageSpecificationID = autoTuneInput.VoltageSpecification.ToString();
        }

        public string ScriptID
        {
            get;
            private set;
        }

        public string TuningTimeID
        {
            get;
            private set;
        }

        public string VoltageSpecificationID
        {
            get;
            private set;
        }

        #endregion
    }
}
