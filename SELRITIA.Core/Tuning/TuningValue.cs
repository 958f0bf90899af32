using System;
using System.Collections.Generic;

using XTU = Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    ///     This class describes a knob value as defined by the XTU subsystem and 
    ///     provides default behavior for values.
    /// </summary>
    internal class TuningValue : ITuningValue
    {
        #region Fields
        #region _Knob
        /// <summary>
        ///     This internal object represented the associated knob in the XTU subsystem.
        /// </summary>
        readonly XTU.IKnob _Knob;
        #endregion _Knob
        #region _ID
        /// <summary>
        ///     This internal object is the value's ID.  It is modeled as a string value.
        /// </summary>
        private string _ID;
        #endregion _ID
        #region _IsEnabled
        /// <summary>
        ///     This member represents whether the underlying control is in an enabled state.
        /// </summary>
        private bool _IsEnabled;
        #endregion _IsEnabled
        #region _IsRebootRequired
        /// <summary>
        ///     This member represents whether the underlying control requires a reboot.
        /// </summary>
        private bool _IsRebootRequired;
        #endregion _IsRebootRequired
        #region _IsSettable
        /// <summary>
        ///     This member represents whether the control may be set.
        /// </summary>
        private bool _IsSettable;
        #endregion _IsSettable
        #region _Metadata
        /// <summary>
        ///     This object provides a dictionary of metadata having to do with the underlying 
        ///     value in XTU.
        /// </summary>
        private IDictionary<string, string> _Metadata;
        #endregion _Metadata
        #region _NormalizedValue
        /// <summary>
        ///     This member stores the knob's underlying value.
        /// </summary>
        private decimal _NormalizedValue;
        #endregion
        #endregion


        #region TuningValue()
        /// <summary>
        /// Placeholder with no knob. Every flag is true, the ID is empty and the value is zero.
        /// </summary>
        internal TuningValue()
        {
            _ID = String.Empty;
            _IsEnabled = true;
            _IsRebootRequired = true;
            _IsSettable = true;
            _NormalizedValue = 0.0m;
            _Metadata = new Dictionary<string, string>();
        }
        #endregion

        #region TuningValue( IKnob )
        internal TuningValue(XTU.IKnob knob)
        {
            _Knob = knob;
            InitializeValues();
        }
        #endregion

        #region TuningValue( IKnob, IValue )
        /// <summary>
        /// The given value overrides the knob's active value. Its display text is stored under
        /// "Display". Add throws if the knob metadata already has that key.
        /// </summary>
        internal TuningValue(XTU.IKnob knob, XTU.IValue value)
            : this(knob)
        {
            _NormalizedValue = value.ID.Normalized;
            _Metadata.Add("Display", value.Display);
        }
        #endregion

        #region InitializeValues()
        /// <summary>
        /// Metadata is copied first, so the keys added later never modify the knob's own
        /// dictionary.
        /// </summary>
        private void InitializeValues()
        {
            _Metadata = new Dictionary<string, string>(_Knob.Control.Metadata);
            _ID = ( _Knob.ID ).ToString();
            _IsEnabled = _Knob.Control.Enabled;
            _IsRebootRequired = _Knob.Control.RebootRequired;
            _IsSettable = _Knob.Control.Settable;
            // A knob with no active value keeps the default normalized value.
            if( _Knob.Values.Active != null )
            {
                _NormalizedValue = _Knob.Values.Active.ID.Normalized;
            }

            InitializeMetadata();
        }
        #endregion

        #region InitializeMetadata()
        /// <summary>
        /// Each value slot is recorded only when present. Add throws if the knob metadata already
        /// contains one of these keys.
        /// </summary>
        private void InitializeMetadata()
        {
            if( _Knob.Values.Active != null )
            {
                _Metadata.Add( "ActiveValue", _Knob.Values.Active.ID.Normalized.ToString() );
            }
            if( _Knob.Values.Boot != null )
            {
                _Metadata.Add( "BootValue", _Knob.Values.Boot.ID.Normalized.ToString() );
            }
            if( _Knob.Values.Committed != null )
            {
                _Metadata.Add( "CommittedValue", _Knob.Values.Committed.ID.Normalized.ToString() );
            }
            if( _Knob.Values.Default != null )
            {
                _Metadata.Add( "DefaultValue", _Knob.Values.Default.ID.Normalized.ToString() );
            }
            if( _Knob.Values.Proposed != null )
            {
                _Metadata.Add( "ProposedValue", _Knob.Values.Proposed.ID.Normalized.ToString() );
            }

            // Timestamp uses the indexer, so it replaces any existing entry and records the local
            // time the object was built.
            _Metadata["Timestamp"] = DateTime.Now.ToString();
        }
        #endregion

        #region ToString()
        public override string ToString()
        {
            return Convert.ToString(_NormalizedValue);
        }
        #endregion
        #region ITuningValue
        public bool IsEnabled
        {
            get { return _IsEnabled; }
        }

        public bool IsRebootRequired
        {
            get { return _IsRebootRequired; }
        }

        public bool IsSettable
        {
            get { return _IsSettable; }
        }
        #endregion

        #region IValue
        public string ID
        {
            get { return _ID; }
        }

        public IDictionary<string, string> Metadata
        {
            get { return _Metadata; }
        }

        /// <summary>
        ///     This is the value for this tuning value object.  By default it will return 
        ///     the active knob's value.
        /// </summary>
        public decimal Value
        {
            get { return _NormalizedValue; }
        }
        #endregion
    }
}
