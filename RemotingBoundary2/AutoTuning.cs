using System;
using System.Collections.Generic;

namespace Intel.PerfTune.RemotingBoundary2
{
    public interface IAutoTuning
    {
        IList<IAutoTune> AutoTuneScripts { get; }

        /// <summary>
        /// The script running now, or null.
        /// </summary>
        AutoTuneID RunningAutoTune { get; }

        /// <summary>
        /// The progress reports of the running (or last) auto-tune, oldest first.
        /// </summary>
        IList<AutoTuneProgressChangedEventArgs> AutoTuneProgress { get; }

        AutoTuneCompletedEventArgs AutoTuneCompletion { get; }

        IAutoTunePreview PreviewAutoTune(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec, IDictionary<ParamID, ValueID> config);

        void AutoTuneAsync(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec, IDictionary<ParamID, ValueID> config);

        void CancelAutoTuneAsync();

        event EventHandler<AutoTuneProgressChangedEventArgs> AutoTuneProgressChanged;

        event EventHandler<AutoTuneCompletedEventArgs> AutoTuneCompleted;
    }

    public interface IAutoTune
    {
        AutoTuneID ID { get; }

        IDictionary<string, string> Metadata { get; }

        IList<ITuningTime> TuningTimes { get; }

        IList<IVoltageSpecification> VoltageSpecifications { get; }
    }

    public interface ITuningTime
    {
        TuningTimeID ID { get; }

        TimeSpan LowEstimate { get; }

        TimeSpan HighEstimate { get; }

        IDictionary<string, string> Metadata { get; }
    }

    public interface IVoltageSpecification
    {
        VoltageSpecID ID { get; }

        IDictionary<string, string> Metadata { get; }
    }

    public interface IAutoTuneInput
    {
        AutoTuneID ScriptIdentifier { get; }

        TuningTimeID TuningTimeSpecification { get; }

        VoltageSpecID VoltageSpecification { get; }
    }

    public interface IAutoTuneLogItem
    {
        IList<uint> Author { get; }

        string Text { get; }

        DateTime TimeStamp { get; }
    }

    public interface IAutoTunePreview
    {
        IDictionary<KnobID, IValue> VoltageLimits { get; }

        IList<string> Stages { get; }
    }

    public enum AutoTuneResultStatus
    {
        Succeeded,
        Failed,
        Cancelled
    }

    [Serializable]
    public class AutoTuneProgressChangedEventArgs : EventArgs
    {
        public IAutoTuneInput AutoTuneInput { get; set; }

        public IList<IAutoTuneLogItem> AutoTuneLog { get; set; }

        public string AutoTuneSessionId { get; set; }

        public DateTime AutoTuneStarted { get; set; }

        public TimeSpan CurrentSessionTimeRemaining { get; set; }

        public TimeSpan CurrentTaskTimeRemaining { get; set; }

        public string CurrentStageDescription { get; set; }

        public string CurrentTaskDescription { get; set; }
    }

    [Serializable]
    public class AutoTuneCompletedEventArgs : EventArgs
    {
        public AutoTuneResultStatus Status { get; set; }

        public TimeSpan ElapsedTime { get; set; }

        public IAutoTuneInput AutoTuneInput { get; set; }

        public IList<IAutoTuneLogItem> Log { get; set; }

        public DateTime AutoTuneStarted { get; set; }
    }
}
