/*
 * Defines the contract and data types for auto-tuning. IAutoTuning offers scripts, each with its
 * own tuning times and voltage specifications. A caller picks one of each, plus a parameter
 * configuration, to preview a run or to start one. Progress and the final outcome come back as
 * event arguments, which can also be read later from the matching properties. The concrete classes
 * are serializable records whose values are set only in their constructors.
 */
using System;
using System.Collections.Generic;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// PreviewAutoTune and AutoTuneAsync take the same four arguments, so a preview describes the
    /// same choice that a later run would use.
    /// </summary>
    public interface IAutoTuning
    {
        /// <summary>
        /// Each entry carries its own TuningTimes and VoltageSpecifications lists, whose IDs have
        /// the types the preview and run methods take.
        /// </summary>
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

        /// <summary>
        /// Returns the voltage limit per knob and the stage names for the given choice; the config
        /// maps each ParamID to a ValueID.
        /// </summary>
        IAutoTunePreview PreviewAutoTune(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec, IDictionary<ParamID, ValueID> config);

        /// <summary>
        /// Returns nothing, so any outcome reaches the caller only through the two events or the
        /// progress and completion properties, whose types match the events' arguments.
        /// </summary>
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

    /// <summary>
    /// Succeeded is the first member and so has the value 0; a completion whose Status is never set
    /// reads as Succeeded.
    /// </summary>
    public enum AutoTuneResultStatus
    {
        Succeeded,
        Failed,
        Cancelled
    }

    /// <summary>
    /// Every property is settable and unchecked. Any object assigned to an interface-typed property
    /// must itself be serializable, as AutoTuneInput and AutoTuneLogItem are, or serializing these
    /// arguments fails.
    /// </summary>
    [Serializable]
    public class AutoTuneProgressChangedEventArgs : EventArgs
    {
        public IAutoTuneInput AutoTuneInput { get; set; }

        public IList<IAutoTuneLogItem> AutoTuneLog { get; set; }

        public string AutoTuneSessionId { get; set; }

        public DateTime AutoTuneStarted { get; set; }

        /// <summary>
        /// The time left for the whole session, kept apart from the time left for the current task.
        /// </summary>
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

    // The auto-tune data the client receives by copy.

    [Serializable]
    public class AutoTune : IAutoTune
    {
        /// <summary>
        /// The given collections are stored as they are, not copied, so later changes the caller
        /// makes to them show through this object.
        /// </summary>
        public AutoTune(AutoTuneID id, IDictionary<string, string> metadata, IList<ITuningTime> tuningTimes, IList<IVoltageSpecification> voltageSpecifications)
        {
            ID = id;
            Metadata = metadata;
            TuningTimes = tuningTimes;
            VoltageSpecifications = voltageSpecifications;
        }

        public AutoTuneID ID { get; private set; }

        public IDictionary<string, string> Metadata { get; private set; }

        public IList<ITuningTime> TuningTimes { get; private set; }

        public IList<IVoltageSpecification> VoltageSpecifications { get; private set; }
    }

    [Serializable]
    public class TuningTime : ITuningTime
    {
        /// <summary>
        /// Nothing checks that lowEstimate is not greater than highEstimate; the two are stored as
        /// given.
        /// </summary>
        public TuningTime(TuningTimeID id, TimeSpan lowEstimate, TimeSpan highEstimate, IDictionary<string, string> metadata)
        {
            ID = id;
            LowEstimate = lowEstimate;
            HighEstimate = highEstimate;
            Metadata = metadata;
        }

        public TuningTimeID ID { get; private set; }

        public TimeSpan LowEstimate { get; private set; }

        public TimeSpan HighEstimate { get; private set; }

        public IDictionary<string, string> Metadata { get; private set; }
    }

    [Serializable]
    public class VoltageSpecification : IVoltageSpecification
    {
        public VoltageSpecification(VoltageSpecID id, IDictionary<string, string> metadata)
        {
            ID = id;
            Metadata = metadata;
        }

        public VoltageSpecID ID { get; private set; }

        public IDictionary<string, string> Metadata { get; private set; }
    }

    [Serializable]
    public class AutoTuneInput : IAutoTuneInput
    {
        public AutoTuneInput(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec)
        {
            ScriptIdentifier = script;
            TuningTimeSpecification = tuningTime;
            VoltageSpecification = voltageSpec;
        }

        public AutoTuneID ScriptIdentifier { get; private set; }

        public TuningTimeID TuningTimeSpecification { get; private set; }

        public VoltageSpecID VoltageSpecification { get; private set; }
    }

    /// <summary>
    /// One line of an auto-tune log; Author holds the stage and step numbers (1-based) it is
    /// about, empty for the session itself.
    /// </summary>
    [Serializable]
    public class AutoTuneLogItem : IAutoTuneLogItem
    {
        /// <summary>
        /// The author list is stored by reference, so callers should not reuse one list for several
        /// items.
        /// </summary>
        public AutoTuneLogItem(IList<uint> author, string text)
        {
            Author = author;
            Text = text;
            // The stamp is the local time at which the item is built, not a time passed in by the
            // caller.
            TimeStamp = DateTime.Now;
        }

        public IList<uint> Author { get; private set; }

        public string Text { get; private set; }

        public DateTime TimeStamp { get; private set; }
    }

    [Serializable]
    public class AutoTunePreview : IAutoTunePreview
    {
        /// <summary>
        /// Both arguments are kept by reference with no null check; a null here surfaces only when
        /// a caller reads the property.
        /// </summary>
        public AutoTunePreview(IDictionary<KnobID, IValue> voltageLimits, IList<string> stages)
        {
            VoltageLimits = voltageLimits;
            Stages = stages;
        }

        public IDictionary<KnobID, IValue> VoltageLimits { get; private set; }

        public IList<string> Stages { get; private set; }
    }
}
