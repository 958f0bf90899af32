using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// A knob as the client sees it: its id, its control part and its values.
    /// </summary>
    public interface IKnob
    {
        KnobID ID { get; }

        IKnobControl Control { get; }

        IKnobValues Values { get; }
    }

    public interface IKnobControl
    {
        IDictionary<string, string> Metadata { get; }

        bool Enabled { get; }

        bool RebootRequired { get; }

        bool Settable { get; }
    }

    public interface IKnobValues
    {
        IValue Active { get; }

        IValue Boot { get; }

        IValue Committed { get; }

        IValue Default { get; }

        IValue Proposed { get; }

        IList<IValue> Supported { get; }
    }

    /// <summary>
    /// How a knob is configured: its id, category, monitor, properties and metadata. One instance
    /// is shared by the configurator and the knob that changes it.
    /// </summary>
    [Serializable]
    public class KnobConfiguration
    {
        public KnobConfiguration()
        {
            Properties = new Dictionary<string, string>();
            Metadata = new Dictionary<string, string>();
        }

        public KnobID ID { get; set; }

        public MonitorID Monitor { get; set; }

        public ICategory Category { get; set; }

        public IDictionary<string, string> Properties { get; set; }

        public IDictionary<string, string> Metadata { get; set; }
    }

    /// <summary>
    /// The server's data of one knob. Boot, Default and Active are fields, as the knobs pass them
    /// by ref. It is also the knob the client receives.
    /// </summary>
    [Serializable]
    public class KnobData : IKnob, IKnobControl, IKnobValues
    {
        public KnobValue Boot;
        public KnobValue Default;
        public KnobValue Active;

        public KnobData()
        {
            SupportedValues = new List<KnobValue>();
            Enabled = true;
        }

        public KnobConfiguration Configuration { get; set; }

        public KnobValue Proposed { get; set; }

        public KnobValue Committed { get; set; }

        public List<KnobValue> SupportedValues { get; set; }

        public bool Settable { get; set; }

        public bool RebootRequired { get; set; }

        public bool ApplyOnly { get; set; }

        public bool Enabled { get; set; }

        public int ActivationOrder { get; set; }

        #region IKnob, IKnobControl, IKnobValues

        KnobID IKnob.ID
        {
            get { return Configuration.ID; }
        }

        IKnobControl IKnob.Control
        {
            get { return this; }
        }

        IKnobValues IKnob.Values
        {
            get { return this; }
        }

        IDictionary<string, string> IKnobControl.Metadata
        {
            get { return Configuration.Metadata; }
        }

        IValue IKnobValues.Active
        {
            get { return Active; }
        }

        IValue IKnobValues.Boot
        {
            get { return Boot; }
        }

        IValue IKnobValues.Committed
        {
            get { return Committed; }
        }

        IValue IKnobValues.Default
        {
            get { return Default; }
        }

        IValue IKnobValues.Proposed
        {
            get { return Proposed; }
        }

        IList<IValue> IKnobValues.Supported
        {
            get { return SupportedValues.Cast<IValue>().ToList(); }
        }

        #endregion
    }

    /// <summary>
    /// The server's working state of a proposal: every knob's data, the proposal it came from,
    /// whether it is valid and the error of each knob that is not.
    /// </summary>
    [Serializable]
    public class State : IState
    {
        public State()
        {
            Knobs = new Dictionary<KnobID, KnobData>();
            Errors = new Dictionary<KnobID, string>();
        }

        public IDictionary<KnobID, KnobData> Knobs { get; set; }

        public IDictionary<KnobID, ValueID> LastProposal { get; set; }

        public bool Ordered { get; set; }

        public bool Valid { get; set; }

        public IDictionary<KnobID, string> Errors { get; set; }

        /// <summary>
        /// True while a knob that needs a reboot has a proposed or committed value other than its
        /// active one.
        /// </summary>
        public bool RebootRequired
        {
            get
            {
                return Knobs.Values.Any(k => k.RebootRequired && (k.Proposed ?? k.Committed) != null && !(k.Proposed ?? k.Committed).ID.Equals(k.Active.ID));
            }
        }

        IDictionary<KnobID, IKnob> IState.Knobs
        {
            get { return Knobs.ToDictionary(k => k.Key, k => (IKnob)k.Value); }
        }

        /// <summary>
        /// A new profile of every settable knob's value: the proposed one, else the committed one,
        /// else the active one.
        /// </summary>
        public IProfile ToProfile()
        {
            return new Profile(Knobs.Where(k => k.Value.Settable && (k.Value.Proposed ?? k.Value.Committed ?? k.Value.Active) != null)
                                    .ToDictionary(k => k.Key, k => (k.Value.Proposed ?? k.Value.Committed ?? k.Value.Active).ID));
        }
    }

    /// <summary>
    /// A tuning state as the client sees it.
    /// </summary>
    public interface IState
    {
        bool Valid { get; }

        bool RebootRequired { get; }

        IDictionary<KnobID, IKnob> Knobs { get; }

        IDictionary<KnobID, string> Errors { get; }

        IProfile ToProfile();
    }

    public interface ICategory
    {
        string Path { get; }

        ulong? Order { get; }
    }

    /// <summary>
    /// A category by its path, e.g. "Processor".
    /// </summary>
    [Serializable]
    public class Category : ICategory
    {
        public Category(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public ulong? Order { get; set; }
    }

    /// <summary>
    /// A category the metadata defines.
    /// </summary>
    [Serializable]
    public class MetadataCategory : Category
    {
        public MetadataCategory(string path) : base(path) { }
    }
}
