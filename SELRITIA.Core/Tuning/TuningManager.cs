/*
 * Sits between subscribed observers and a remote tuning service as one shared instance, covering
 * knob tuning, auto-tune runs, saved presets and stress tests. Knob observers register by knob
 * name. BuildProposalDictionary compares their values, or the knobs' defaults, with the service's
 * values, and Propose sends the differences. EvaluateState then sends errors and resulting values
 * back to the observers and refreshes a local knob cache. A valid proposal is activated at once
 * unless the service needs a reboot, or unless the Propose overload is given false. Auto-tune and
 * test events from the service go to their own observer lists, each copied under its lock before
 * notifying; the last proposal state is kept in _State, which the active-state handler reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.ServiceFactory;
using Intel.PerfTune.RemotingBoundary2;
using RemoteValue = Intel.PerfTune.RemotingBoundary2.IValue;
using RemoteTest = Intel.PerfTune.RemotingBoundary2.ITest;
using RemoteTestStatus = Intel.PerfTune.RemotingBoundary2.ITestStatus;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// One object serves five interfaces. The private constructor leaves GetInstance as the only
    /// way to create it, so every caller shares the same observer lists, knob cache and service
    /// handlers.
    /// </summary>
    public class TuningManager : ITuningManager, IObservable, IAutoTuneManager, IPresetManager, ITestingManager
    {
        /// <summary>
        /// Created once by GetInstance and then returned to every caller.
        /// </summary>
        private static TuningManager _TuningManagerSingleton;

        /// <summary>
        /// Maps a knob name to the observers subscribed to it. Adding or removing keys happens
        /// under the dictionary's lock, and changing or copying a list happens under that list's
        /// own lock. Code that takes both locks takes the dictionary's first.
        /// </summary>
        private IDictionary<string, List<IObserver>> _ObserverDictionary;

        private readonly IService _ServiceReference;

        /// <summary>
        /// Caches knobs by name. TryGetKnob fills it on a miss, EvaluateState overwrites the
        /// entries for every knob a proposal returns, and the active-state handler replaces entries
        /// whose active value changed.
        /// </summary>
        private IDictionary<string, IKnob> _KnobLookupDictionary;

        /// <summary>
        /// Observers of auto-tune progress and completion. The event handlers copy this list under
        /// its lock and notify the copy.
        /// </summary>
        private IList<IAutoTuneObserver> _AutoTuningObserverList;

        /// <summary>
        /// Wrappers built on the first read of Scripts and kept from then on.
        /// </summary>
        private IList<IAutoTuneScript> _AutoTuneScripts;

        /// <summary>
        /// Set by AttachAutoTuneHandlers so that the service's auto-tune events get this instance's
        /// handlers only once.
        /// </summary>
        private bool _AutoTuneHandlersAttached;

        /// <summary>
        /// The state from the last Propose or Discard call, filled through the service's out
        /// parameter; it is null until the first call. _Tuning_ActiveStateChanged reads it to
        /// decide which cached knobs to refresh.
        /// </summary>
        private volatile IState _State;

        /// <summary>
        /// Test observers keyed by test ID. The dictionary is created on the first test Start and
        /// guarded by _TestingObserverLock.
        /// </summary>
        private IDictionary<string, IList<ITestingObserver>> _TestingObserverDictionary;

        private readonly object _TestingObserverLock = new object();

        private IService ServiceReference
        {
            get { return _ServiceReference; }
        }

        /// <summary>
        /// Asks the service on every read; nothing is cached.
        /// </summary>
        public bool IsRebootRequired
        {
            get { return _ServiceReference.Tuning.CurrentState.RebootRequired; }
        }

        /// <summary>
        /// Set to the validity of the last proposal's state. It is set to false when there was
        /// nothing to propose or when ResetAll found all knobs already at their defaults.
        /// </summary>
        public bool HasChangesSinceLastProposal { get; set; }

        /// <summary>
        /// Initialize must run here, before any method touches the observer and knob dictionaries
        /// it creates.
        /// </summary>
        private TuningManager(IService serviceReference)
        {
            _ServiceReference = serviceReference;
            Initialize();
        }

        /// <summary>
        /// Double-checked locking on the type object. Only the first call, made while the field is
        /// still null, enters the lock and builds the instance from the service factory.
        /// </summary>
        public static TuningManager GetInstance()
        {
            if (_TuningManagerSingleton == null)
            {
                lock (typeof (TuningManager))
                {
                    if (_TuningManagerSingleton == null)
                    {
                        _TuningManagerSingleton = new TuningManager(ServiceFactory.ServiceFactory.GetInstance());
                    }
                }
            }

            return _TuningManagerSingleton;
        }

        /// <summary>
        /// Sends every subscribed knob whose observer value differs from the service's proposed
        /// value, or its active value when none is proposed. A valid result is activated unless the
        /// service needs a reboot.
        /// </summary>
        public void Apply()
        {
            IDictionary<KnobID, ValueID> proposeDictionary = BuildProposalDictionary(KnobCompareMode.Active);

            Propose(proposeDictionary);
        }

        /// <summary>
        /// Builds the full proposal map without sending it. The manager counts as dirty when at
        /// least one subscribed knob differs.
        /// </summary>
        public bool IsDirty()
        {
            IDictionary<KnobID, ValueID> proposeDictionary = BuildProposalDictionary(KnobCompareMode.Active);

            return (proposeDictionary.Count > 0);
        }

        /// <summary>
        /// Counts only observers whose CategoryName equals categoryName exactly.
        /// </summary>
        public bool IsDirty(string categoryName)
        {
            IDictionary<KnobID, ValueID> proposeDictionary = BuildProposalDictionary(KnobCompareMode.Active, categoryName);

            return (proposeDictionary.Count > 0);
        }

        /// <summary>
        /// Returns the names of the differing knobs in the category. For example, if two knobs in
        /// the category differ, two names come back; a knob watched by several differing observers
        /// is listed once.
        /// </summary>
        public List<string> DirtyInfo(string categoryName)
        {
            IDictionary<KnobID, ValueID> proposeDictionary = BuildProposalDictionary(KnobCompareMode.Active, categoryName);

            List<string> result = proposeDictionary.Keys.ToList().ConvertAll(i => i.ToString());

            return result;
        }

        /// <summary>
        /// Compares each knob's current proposed-or-active value with its default instead of with
        /// the observer's value. A knob without a default is not counted.
        /// </summary>
        public bool IsDirty_Default(string categoryName)
        {
            IDictionary<KnobID, ValueID> proposeDictionary = BuildProposalDictionary(KnobCompareMode.Default, categoryName);

            return (proposeDictionary.Count > 0);
        }

        /// <summary>
        /// Proposes the default value for each subscribed knob in the category that is off its
        /// default. Knobs outside the category, or with no subscriber, are left as they are.
        /// </summary>
        public void Reset(string categoryName)
        {
            IDictionary<KnobID, ValueID> proposeDictionary = BuildProposalDictionary(KnobCompareMode.Default, categoryName);
            Propose(proposeDictionary);
        }

        public void ResetAll()
        {
            // Checks every knob the service reports, not only subscribed ones. A knob counts as
            // default when its proposed value ID, or its active ID when nothing is proposed,
            // equals its default ID.
            bool allDefault = _ServiceReference.Tuning.CurrentState.Knobs.All(v => ((v.Value.Values.Proposed == null) ? v.Value.Values.Active.ID : v.Value.Values.Proposed.ID) == v.Value.Values.Default.ID);
            if (!allDefault)
            {
                // Sends the store's whole defaults profile rather than a per-knob map.
                // EvaluateState then sends errors and new values to the observers.
                bool noErrors = _ServiceReference.Tuning.Propose(_ServiceReference.ProfileStore.DefaultsProfile, out _State);
                EvaluateState(noErrors, _State);

                HasChangesSinceLastProposal = _State.Valid;

                // When the state is valid but a reboot is required, activation is left to Activate
                // or Reboot. An invalid state throws only after observers have had their errors.
                if (_State.Valid && !_ServiceReference.Tuning.CurrentState.RebootRequired)
                {
                    _ServiceReference.Tuning.Activate();
                }
                else
                {
                    if (!_State.Valid)
                    {
                        throw new Exception("Unable to apply default profile");
                    }
                }
            }
            else
            {
                HasChangesSinceLastProposal = false;
            }
        }

        /// <summary>
        /// Activates any pending change that needs a reboot before asking the service to reboot.
        /// Any failure is logged and not rethrown, so the caller sees no error.
        /// </summary>
        public void Reboot()
        {
            try
            {
                if (_ServiceReference.Tuning.CurrentState.RebootRequired)
                {
                    _ServiceReference.Tuning.Activate();
                }

                _ServiceReference.Tuning.Reboot();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, "TuningManager::Reboot", "Error invoking Reboot() in XTUSERVICE.");
                LoggingManager.Post(AlertType.Warning, "TuningManager::Reboot", ex);
            }
        }

        /// <summary>
        /// Acts only when the service reports that a reboot is required. Proposals that need no
        /// reboot were already activated by Propose. Failures are logged, not rethrown.
        /// </summary>
        public void Activate()
        {
            try
            {
                if (_ServiceReference.Tuning.CurrentState.RebootRequired)
                {
                    _ServiceReference.Tuning.Activate();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, "TuningManager::Activate",
                                    "Error invoking Activate() in XTUSERVICE.");
                LoggingManager.Post(AlertType.Warning, "TuningManager::Activate", ex);
            }
        }

        /// <summary>
        /// Replaces _State with the state the service returns after discarding. No observer is
        /// notified and the knob cache is not touched; failures are logged only.
        /// </summary>
        public void Discard()
        {
            try
            {
                _ServiceReference.Tuning.Discard(out _State);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, "TuningManager::Discard", "Error invoking Discard() in XTUSERVICE.");
                LoggingManager.Post(AlertType.Warning, "TuningManager::Discard", ex);
            }
        }

        /// <summary>
        /// A null or empty name throws. An unknown knob returns null. A known knob with no
        /// supported values gives an empty list.
        /// </summary>
        public IList<ITuningValue> GetSupportedValues(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException("s");
            }

            IKnob knob;
            bool gotKnob = TryGetKnob(s, out knob);
            if (!gotKnob)
            {
                return null;
            }

            IList<ITuningValue> supportedValues = new List<ITuningValue>();

            // Registers an empty observer list for the knob if it has none. The name then appears
            // among the keys BuildProposalDictionary scans, though an empty list adds no entries.
            lock (_ObserverDictionary)
            {
                if (_ObserverDictionary.ContainsKey(s) == false)
                {
                    _ObserverDictionary.Add(s, new List<IObserver>());
                }
            }

            IKnobValues knobValues = knob.Values;
            if ((knobValues.Supported != null) && (knobValues.Supported.Count > 0))
            {
                foreach (RemoteValue value in knobValues.Supported)
                {
                    supportedValues.Add(new TuningValue(knob, value));
                }
            }

            return supportedValues;
        }

        /// <summary>
        /// Proposes the one knob this observer holds, at the observer's value. Activation follows
        /// only when NeedActivate is true, the state is valid and no reboot is required.
        /// </summary>
        public void Propose(ITuningObserver o, bool NeedActivate)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            IDictionary<KnobID, ValueID> proposeDictionary = new Dictionary<KnobID, ValueID>();
            proposeDictionary.Add(new KnobID(o.Name), new ValueID(o.Value));

            Propose(proposeDictionary, NeedActivate);
        }

        /// <summary>
        /// Like the overload above, but activation is always attempted when the state is valid and
        /// no reboot is required.
        /// </summary>
        public void Propose(ITuningObserver o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            IDictionary<KnobID, ValueID> proposeDictionary = new Dictionary<KnobID, ValueID>();
            proposeDictionary.Add(new KnobID(o.Name), new ValueID(o.Value));

            Propose(proposeDictionary);
        }

        /// <summary>
        /// Wraps the cached knob, fetching it from the service on a cache miss. An unknown knob
        /// gives null rather than an exception.
        /// </summary>
        public IValue GetValue(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException("s");
            }

            IKnob knob;
            if (TryGetKnob(s, out knob))
            {
                return new TuningValue(knob);
            }

            return null;
        }

        /// <summary>
        /// TryGetKnob already turns a failed service lookup into false. The catch here handles what
        /// escapes it, such as a null name rejected by the dictionary, by logging it and returning
        /// false.
        /// </summary>
        public bool HasValue(string s)
        {
            bool hasValue = false;

            try
            {
                hasValue = TryGetKnob(s);
            }
            catch (Exception ex)
            {
                hasValue = false;
                LoggingManager.Post(AlertType.Warning, "TuningManager::HasValue", string.Format("Error retreiving KnobID '{0}' in XTU.", s));
                LoggingManager.Post(AlertType.Warning, "TuningManager::HasValue", ex);
            }

            return hasValue;
        }

        public void Subscribe(string s, IObserver o)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException("s");
            }

            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            // A new key gets its list while the dictionary lock is held, so two callers
            // subscribing to the same new knob can't both add it.
            lock (_ObserverDictionary)
            {
                if (_ObserverDictionary.ContainsKey(s) == false)
                {
                    _ObserverDictionary.Add(s, new List<IObserver>());
                }

                // Adding an observer also locks this key's list. The same observer is never added
                // twice under one key.
                lock (_ObserverDictionary[s])
                {
                    if (_ObserverDictionary[s].Contains(o) == false)
                    {
                        _ObserverDictionary[s].Add(o);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown key is ignored. When the last observer of a key is removed, the key itself is
        /// removed, so BuildProposalDictionary stops scanning that knob.
        /// </summary>
        public void Unsubscribe(string s, IObserver o)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException("s");
            }

            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            lock (_ObserverDictionary)
            {
                if (_ObserverDictionary.ContainsKey(s) == false)
                {
                    return;
                }

                if (_ObserverDictionary[s].Contains(o))
                {
                    lock (_ObserverDictionary[s])
                    {
                        _ObserverDictionary[s].Remove(o);
                    }
                }

                if (_ObserverDictionary[s].Count == 0)
                {
                    // The thread already holds this lock, and Monitor locks are re-entrant, so
                    // this nested lock does not block.
                    lock (_ObserverDictionary)
                    {
                        _ObserverDictionary.Remove(s);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the knob observers. Auto-tune and test observers stay subscribed.
        /// </summary>
        public void UnsubscribeAll()
        {
            lock (_ObserverDictionary)
            {
                _ObserverDictionary.Clear();
            }
        }

        #region IAutoTuneManager implementation

        /// <summary>
        /// True when the service lists at least one auto-tune script.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return ((_ServiceReference.Tuning.AutoTuneScripts != null) && (_ServiceReference.Tuning.AutoTuneScripts.Count > 0));
            }
        }

        /// <summary>
        /// Running means the service reports a running auto-tune, so RunningScriptID is not empty.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return (string.Empty != RunningScriptID);
            }
        }

        /// <summary>
        /// Returns empty rather than throwing when the service, its tuning part or the running
        /// auto-tune is null.
        /// </summary>
        public string RunningScriptID
        {
            get
            {
                if ((_ServiceReference != null) && (_ServiceReference.Tuning != null) && (_ServiceReference.Tuning.RunningAutoTune != null))
                {
                    return _ServiceReference.Tuning.RunningAutoTune.ToString();
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// Built once. Scripts the service adds later don't appear, and if the service listed none
        /// at the first read, the empty list is kept.
        /// </summary>
        public IList<IAutoTuneScript> Scripts
        {
            get
            {
                if (_AutoTuneScripts == null)
                {
                    _AutoTuneScripts = new List<IAutoTuneScript>();
                    if (_ServiceReference.Tuning.AutoTuneScripts != null)
                    {
                        foreach (IAutoTune tune in _ServiceReference.Tuning.AutoTuneScripts)
                        {
                            _AutoTuneScripts.Add(new AutoTuneScript(tune));
                        }
                    }
                }

                return _AutoTuneScripts;
            }
        }

        /// <summary>
        /// While a run is going, returns the newest progress entry marked Running; with three
        /// entries that is progress[2]. A running auto-tune with an empty progress list gives null.
        /// When not running, or when running with no progress list at all, the completion result is
        /// used, or null if there is none.
        /// </summary>
        public IAutoTuneStatus GetAutoTuneStatus()
        {
            if ((IsRunning) && (_ServiceReference.Tuning.AutoTuneProgress != null))
            {
                IList<AutoTuneProgressChangedEventArgs> progress = _ServiceReference.Tuning.AutoTuneProgress;
                int count = progress.Count;

                if (count > 0)
                {
                    return new AutoTuneStatus(progress[count - 1], AutoTuneStatusEnum.Running);
                }
                else
                {
                    return null;
                }
            }
            else if (_ServiceReference.Tuning.AutoTuneCompletion != null)
            {
                return new AutoTuneStatus(_ServiceReference.Tuning.AutoTuneCompletion);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Turns string keys and values into the service's ID types; a null configuration becomes
        /// an empty map. The preview is asked for fresh on each call.
        /// </summary>
        private IAutoTunePreview GetAutoTunePreview(string scriptID, string durationID, string voltageID, IDictionary<string, string> configuration)
        {
            IDictionary<ParamID, ValueID> config = new Dictionary<ParamID, ValueID>();
            if (configuration != null)
            {
                foreach (KeyValuePair<string, string> kvp in configuration)
                {
                    config.Add(new ParamID(kvp.Key), new ValueID(kvp.Value));
                }
            }

            return _ServiceReference.Tuning.PreviewAutoTune(new AutoTuneID(scriptID), new TuningTimeID(durationID), new VoltageSpecID(voltageID), config);
        }

        /// <summary>
        /// Maps each knob name to its limit's operand, using 0 when a limit has no operand. For
        /// example, a limit without an operand comes back as 0.
        /// </summary>
        public IDictionary<string, decimal> GetVoltageLimits(string scriptID, string durationID, string voltageID, IDictionary<string, string> configuration)
        {
            IDictionary<KnobID, RemoteValue> voltageLimits = GetAutoTunePreview(scriptID, durationID, voltageID, configuration).VoltageLimits;
            IDictionary<string, decimal> result = new Dictionary<string, decimal>();

            voltageLimits.ToList().ForEach(item => result.Add(item.Key.ToString(), item.Value.Operand.HasValue ? item.Value.Operand.Value : 0));

            return result;
         }

        /// <summary>
        /// Returns the stage names from a fresh preview with the same inputs as GetVoltageLimits.
        /// </summary>
        public IList<string> GetStageList(string scriptID, string durationID, string voltageID, IDictionary<string, string> configuration)
        {
            return GetAutoTunePreview(scriptID, durationID, voltageID, configuration).Stages;
        }

        /// <summary>
        /// Subscribes the observer before starting, so it is already in the list when the first
        /// event arrives.
        /// </summary>
        public void Start(IAutoTuneObserver o, string scriptID, string durationID, string voltageID, IDictionary<string, string> configuration)
        {
            Subscribe(o);
            Start(scriptID, durationID, voltageID, configuration);
        }

        /// <summary>
        /// The configuration is converted as in GetAutoTunePreview. The handlers are attached
        /// before the asynchronous start, so events raised once the run begins reach the observer
        /// list.
        /// </summary>
        public void Start(string scriptID, string durationID, string voltageID, IDictionary<string, string> configuration)
        {
            IDictionary<ParamID, ValueID> config = new Dictionary<ParamID, ValueID>();
            if (configuration != null)
            {
                foreach (KeyValuePair<string, string> kvp in configuration)
                {
                    config.Add(new ParamID(kvp.Key), new ValueID(kvp.Value));
                }
            }

            AttachAutoTuneHandlers();

            _ServiceReference.Tuning.AutoTuneAsync(new AutoTuneID(scriptID), new TuningTimeID(durationID), new VoltageSpecID(voltageID), config);
        }

        /// <summary>
        /// Lets an observer join a run started earlier. It first works out the status to report
        /// with the newest progress entry.
        /// </summary>
        public void Resume(IAutoTuneObserver o)
        {
            IList<AutoTuneProgressChangedEventArgs> progress = _ServiceReference.Tuning.AutoTuneProgress;
            AutoTuneStatusEnum inboundStatus = AutoTuneStatusEnum.Unknown;

            if (IsRunning)
            {
                inboundStatus = AutoTuneStatusEnum.Running;
            }
            else if (_ServiceReference.Tuning.AutoTuneCompletion != null)
            {
                // Statuses other than the three listed stay Unknown, as does a missing
                // completion result.
                switch (_ServiceReference.Tuning.AutoTuneCompletion.Status)
                {
                    case AutoTuneResultStatus.Succeeded:
                        inboundStatus = AutoTuneStatusEnum.Successful;
                        break;
                    case AutoTuneResultStatus.Failed:
                        inboundStatus = AutoTuneStatusEnum.Failed;
                        break;
                    case AutoTuneResultStatus.Cancelled:
                        inboundStatus = AutoTuneStatusEnum.Canceled;
                        break;
                }

            }

            // Sends the latest recorded progress before subscribing, so the observer starts with
            // the current state. Nothing is sent when no progress entry exists.
            if ((progress != null) && (progress.Count > 0))
            {
                o.Notify(this, new AutoTuneStatus(progress[progress.Count - 1], inboundStatus));
            }

            // Subscribes after the initial notification. The handlers are attached here too, in
            // case no Start has run in this instance.
            Subscribe(o);

            AttachAutoTuneHandlers();
        }

        /// <summary>
        /// Adds the handlers to the service's auto-tune events, only once. Auto-tune observers are
        /// notified through the observer list, not directly.
        /// </summary>
        private void AttachAutoTuneHandlers()
        {
            if (_AutoTuneHandlersAttached)
            {
                return;
            }

            EventProxy<AutoTuneProgressChangedEventArgs> progressDelegate = new EventProxy<AutoTuneProgressChangedEventArgs>(Tuning_AutoTuneProgressChanged);

            EventProxy<AutoTuneCompletedEventArgs> completedDelegate = new EventProxy<AutoTuneCompletedEventArgs>(Tuning_AutoTuneCompleted);

            _ServiceReference.Tuning.AutoTuneProgressChanged += progressDelegate.ServerDelegate;
            _ServiceReference.Tuning.AutoTuneCompleted += completedDelegate.ServerDelegate;
            _AutoTuneHandlersAttached = true;
        }

        /// <summary>
        /// Asks the service to cancel; observers hear the outcome through the completion event.
        /// </summary>
        public void Stop()
        {
            _ServiceReference.Tuning.CancelAutoTuneAsync();
        }

        /// <summary>
        /// An observer already in the list is not added again.
        /// </summary>
        public void Subscribe(IAutoTuneObserver o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            lock (_AutoTuningObserverList)
            {
                if (_AutoTuningObserverList.Contains(o) == false)
                {
                    _AutoTuningObserverList.Add(o);
                }
            }
        }

        /// <summary>
        /// An observer that was never subscribed is ignored.
        /// </summary>
        public void Unsubscribe(IAutoTuneObserver o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            lock (_AutoTuningObserverList)
            {
                if (_AutoTuningObserverList.Contains(o))
                {
                    _AutoTuningObserverList.Remove(o);
                }
            }
        }

        #endregion

        #region IPresetManager implementation

        /// <summary>
        /// Converts the service's current state to a profile and then to XML, each time it is
        /// called.
        /// </summary>
        public XDocument GetCurrentProfileXmlDoc()
        {
            return _ServiceReference.Tuning.CurrentState.ToProfile().ToXml();
        }

        /// <summary>
        /// An unknown preset name throws. A valid proposal is activated unless a reboot is
        /// required. Unlike ResetAll, an invalid state does not throw here; observers learn of it
        /// only through EvaluateState.
        /// </summary>
        public void LoadPreset(string presetName)
        {
            ProfileID profileID = new ProfileID(presetName);

            if (_ServiceReference.ProfileStore.Profiles.ContainsKey(profileID))
            {
                bool noErrors = _ServiceReference.Tuning.Propose(_ServiceReference.ProfileStore.Profiles[profileID],
                                                                 out _State);
                EvaluateState(noErrors, _State);

                HasChangesSinceLastProposal = _State.Valid;

                if (_State.Valid && !_ServiceReference.Tuning.CurrentState.RebootRequired)
                {
                    _ServiceReference.Tuning.Activate();
                }
            }
            else
            {
                throw new Exception(string.Format("Preset '{0}' does not exist in the XTU ProfileStore", presetName));
            }
        }

        /// <summary>
        /// Deletes the stored profile; an unknown preset name throws.
        /// </summary>
        public void RemovePreset(string presetName)
        {
            ProfileID profileID = new ProfileID(presetName);

            if (_ServiceReference.ProfileStore.Profiles.ContainsKey(profileID))
            {
                _ServiceReference.ProfileStore.Delete(_ServiceReference.ProfileStore.Profiles[profileID]);
            }
            else
            {
                throw new Exception(string.Format("Preset '{0}' does not exist in the XTU ProfileStore", presetName));
            }
        }

        /// <summary>
        /// Saves the current state as a new profile and returns the ID the store assigned to it.
        /// </summary>
        public string SetPreset()
        {
            IProfile profileInstance = _ServiceReference.Tuning.CurrentState.ToProfile();
            IProfile createdProfileInstance = _ServiceReference.ProfileStore.Save(profileInstance);

            return createdProfileInstance.ID.ToString();
        }

        #endregion

        #region ITestingManager implementation

        /// <summary>
        /// Builds new wrappers over the service's tests on every read.
        /// </summary>
        public IList<ITest> Tests
        {
            get
            {
                IList<ITest> tests = new List<ITest>();

                foreach (RemoteTest test in _ServiceReference.Testing.Tests)
                {
                    tests.Add(new XtuTest(test));
                }

                return tests;
            }
        }


        /// <summary>
        /// Returns the service's list as is.
        /// </summary>
        public IList<string> RunningTestInstances
        {
            get
            {
                return _ServiceReference.Testing.RunningTestInstances;
            }
        }

        /// <summary>
        /// Passes the string to the service unchanged and wraps what comes back.
        /// </summary>
        public ITestStatus GetTestStatus(string testState)
        {
            return new TestStatus(_ServiceReference.Testing.GetTestStatus(testState));
        }

        /// <summary>
        /// Only the observer passed here receives events for this test.
        /// </summary>
        public void Start(ITestingObserver o, string testID, TimeSpan testDuration, IDictionary<string, string> configuration)
        {
            lock (_TestingObserverLock)
            {
                if (_TestingObserverDictionary == null)
                {
                    _TestingObserverDictionary = new Dictionary<string, IList<ITestingObserver>>();
                }

                // Clearing drops the observers of any earlier test. The checks below therefore
                // always add a fresh list holding only o.
                _TestingObserverDictionary.Clear(); 

                if (_TestingObserverDictionary.ContainsKey(testID) == false)
                {
                    _TestingObserverDictionary.Add(testID, new List<ITestingObserver>());
                }

                if (_TestingObserverDictionary[testID].Contains(o) == false)
                {
                    _TestingObserverDictionary[testID].Add(o);
                }
            }

            IDictionary<ParamID, ValueID> config = new Dictionary<ParamID, ValueID>();
            if (configuration != null)
            {
                foreach (KeyValuePair<string, string> kvp in configuration)
                {
                    config.Add(new ParamID(kvp.Key), new ValueID(kvp.Value));
                }
            }

            // The call is asynchronous, but its first status comes back at once and is sent to o
            // straight away. Later updates arrive through the test event handlers.
            RemoteTestStatus status = _ServiceReference.Testing.TestAsync(new TestID(testID), null, testDuration,
                                                            config);

            o.Notify(this, new TestStatus(status));
        }

        /// <summary>
        /// Cancels by the user-state string. Failures are logged, not rethrown.
        /// </summary>
        public void Stop(ITestingObserver o, string userState)
        {
            try
            {
                _ServiceReference.Testing.CancelAsync(userState);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, "TuningManager::Stop", string.Format("Error Invoke CancelAsync user state '{0}'.", userState));
                LoggingManager.Post(AlertType.Warning, "TuningManager::Stop", ex);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Looks up observers by the completed test's ID. When no test has been started, or this ID
        /// has no entry, nobody is notified. Notification runs on a copy, outside the lock.
        /// </summary>
        void Testing_TestCompleted(object sender, TestCompletedEventArgs e)
        {
            ITestStatus theEvent = new TestStatus(e);
            IList<ITestingObserver> observers = CopyTestingObservers(e.Test.ToString());

            if (observers != null)
            {
                foreach (ITestingObserver o in observers)
                {
                    o.Notify(this, theEvent);
                }
            }
        }

        /// <summary>
        /// Same routing as the completion handler, for each progress report.
        /// </summary>
        void Testing_TestProgressChanged(object sender, TestProgressChangedEventArgs e)
        {
            ITestStatus theEvent = new TestStatus(e);
            IList<ITestingObserver> observers = CopyTestingObservers(e.Test.ToString());

            if (observers != null)
            {
                foreach (ITestingObserver o in observers)
                {
                    o.Notify(this, theEvent);
                }
            }
        }
        #endregion

        /// <summary>
        /// A copy of a knob's observer list, taken under the dictionary's and the list's locks so
        /// that observers are notified without holding either; null when the knob has none.
        /// </summary>
        private List<IObserver> CopyObservers(string knobName)
        {
            lock (_ObserverDictionary)
            {
                if (_ObserverDictionary.ContainsKey(knobName) == false)
                {
                    return null;
                }

                lock (_ObserverDictionary[knobName])
                {
                    return _ObserverDictionary[knobName].ToList();
                }
            }
        }

        /// <summary>
        /// A copy of a test's observer list, taken under its lock; null when the test has none.
        /// </summary>
        private IList<ITestingObserver> CopyTestingObservers(string testID)
        {
            lock (_TestingObserverLock)
            {
                // The dictionary stays null until the first test Start, so this check returns null
                // before then.
                if (_TestingObserverDictionary != null && _TestingObserverDictionary.ContainsKey(testID))
                {
                    return _TestingObserverDictionary[testID].ToList();
                }
            }
            return null;
        }

        /// <summary>
        /// The collections are created before the service handlers are attached, because those
        /// handlers read them. The test dictionary and the auto-tune handlers are set up later, on
        /// first use.
        /// </summary>
        private void Initialize()
        {
            _ObserverDictionary = new Dictionary<string, List<IObserver>>();
            _KnobLookupDictionary = new Dictionary<string, IKnob>();

            _AutoTuningObserverList = new List<IAutoTuneObserver>();

            EventProxy<ActiveStateChangedEventArgs> activeState = new EventProxy<ActiveStateChangedEventArgs>(_Tuning_ActiveStateChanged);
            ServiceReference.Tuning.ActiveStateChanged += activeState.ServerDelegate;

            EventProxy<TestProgressChangedEventArgs> testProgress = new EventProxy<TestProgressChangedEventArgs>(Testing_TestProgressChanged);
            EventProxy<TestCompletedEventArgs> testCompleted = new EventProxy<TestCompletedEventArgs>(Testing_TestCompleted);
            _ServiceReference.Testing.TestProgressChanged += testProgress.ServerDelegate;
            _ServiceReference.Testing.TestCompleted += testCompleted.ServerDelegate;
        }

        /// <summary>
        /// Runs only when the last proposal state exists and is valid. For each knob in that state
        /// that also appears in the new active state, the cached knob is replaced when the
        /// normalized active values differ. For example, a cached 3.0 and a new 3.5 cause a
        /// replacement. Observers are not notified here.
        /// </summary>
        private void _Tuning_ActiveStateChanged(object sender, ActiveStateChangedEventArgs e)
        {
            if ((_State != null) && (_State.Valid))
            {
                foreach (KeyValuePair<KnobID, IKnob> kvp in _State.Knobs)
                {
                    KnobID knobId = kvp.Key;

                    if (e.CurrentState.Knobs.ContainsKey(knobId))
                    {
                        if (_KnobLookupDictionary[knobId.ToString()].Values.Active.ID.Normalized !=
                            e.CurrentState.Knobs[knobId].Values.Active.ID.Normalized)
                        {
                            lock (_KnobLookupDictionary)
                            {
                                _KnobLookupDictionary[knobId.ToString()] = e.CurrentState.Knobs[knobId];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null map throws. An empty map clears HasChangesSinceLastProposal and returns without
        /// calling the service. Otherwise the state is evaluated, which throws if it is null,
        /// before anything is activated.
        /// </summary>
        private void Propose(IDictionary<KnobID, ValueID> updateDictionary, bool NeedActivate)
        {
            if (updateDictionary == null)
            {
                throw new ArgumentNullException("updateDictionary");
            }

            if (updateDictionary.Count == 0)
            {
                HasChangesSinceLastProposal = false;

                return;
            }

            bool noErrors = _ServiceReference.Tuning.Propose(updateDictionary, out _State);
            EvaluateState(noErrors, _State);

            HasChangesSinceLastProposal = _State.Valid;

            if (_State.Valid)
            {
                if ((NeedActivate) && (!_ServiceReference.Tuning.CurrentState.RebootRequired))
                {
                    _ServiceReference.Tuning.Activate();
                }
            }


        }

        /// <summary>
        /// Same as the overload above, except that activation is always attempted when the state is
        /// valid and no reboot is required.
        /// </summary>
        private void Propose(IDictionary<KnobID, ValueID> updateDictionary)
        {
            if (updateDictionary == null)
            {
                throw new ArgumentNullException("updateDictionary");
            }

            if (updateDictionary.Count == 0)
            {
                HasChangesSinceLastProposal = false;

                return;
            }

            bool noErrors = _ServiceReference.Tuning.Propose(updateDictionary, out _State);
            EvaluateState(noErrors, _State);

            HasChangesSinceLastProposal = _State.Valid;

            if (_State.Valid && (!_ServiceReference.Tuning.CurrentState.RebootRequired))
            {
                _ServiceReference.Tuning.Activate();
            }

        }

        /// <summary>
        /// Runs two passes. The first, only when the service reported errors, logs each knob's
        /// error and sends it to that knob's observers. The second, always, stores every returned
        /// knob in the cache and sends observers its new value. An exception from one observer is
        /// logged and does not stop the others.
        /// </summary>
        private void EvaluateState(bool noErrors, IState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            if (noErrors == false)
            {
                // errors are indexed by knob
                foreach (KeyValuePair<KnobID, string> kvp in state.Errors)
                {
                    string knobName = kvp.Key.ToString();
                    string knobError = kvp.Value;

                    LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", string.Format("Error after Proposal -- ('{0}', \"{1}\"", knobName, knobError));

                    List<IObserver> observers = CopyObservers(knobName);

                    if (observers != null)
                    {
                        foreach (IObserver observer in observers)
                        {
                            try
                            {
                                (observer as ITuningObserver).NotifyError(knobError);
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", string.Format("Error sending error notification to Observer '{0}'.", observer.Name));
                                LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", ex);
                            }
                        }
                    }
                }
            }

            // This pass runs even after errors, so observers of valid knobs still get their
            // values.
            foreach (KeyValuePair<KnobID, IKnob> kvp in state.Knobs)
            {
                string knobName = kvp.Key.ToString();
                IKnob knob = kvp.Value;

                lock (_KnobLookupDictionary)
                {
                    _KnobLookupDictionary[knobName] = knob;
                }

                // A proposed value takes priority over the active one, matching the comparison
                // BuildProposalDictionary makes in Active mode.
                RemoteValue selected = knob.Values.Proposed ?? knob.Values.Active;

                LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", string.Format("Knob '{0}' has changed to '{1}'", knobName, selected.ID.Normalized));

                List<IObserver> observers = CopyObservers(knobName);

                if (observers != null)
                {
                    foreach (IObserver observer in observers)
                    {
                        try
                        {
                            // Only tuning observers get the value; any other observer on the knob
                            // is passed over.
                            if (observer is ITuningObserver)
                            {
                                IList<IValue> missedList = new List<IValue>();
                                missedList.Add(new TuningValue(knob, selected));

                                observer.Notify(this, missedList);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", string.Format("Error sending update notification to Observer '{0}'.", observer.Name));
                            LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the overload below, with the knob discarded.
        /// </summary>
        private bool TryGetKnob(string s)
        {
            IKnob knob;
            return TryGetKnob(s, out knob);
        }

        /// <summary>
        /// On a cache miss, looks the knob up in the service's current state. Any failure there,
        /// such as an unknown ID, gives false and caches nothing. Entries already cached are
        /// returned without asking the service again.
        /// </summary>
        private bool TryGetKnob(string s, out IKnob knob)
        {
            lock (_KnobLookupDictionary)
            {
                if (!_KnobLookupDictionary.ContainsKey(s))
                {
                    try
                    {
                        KnobID knobID = new KnobID(s);
                        _KnobLookupDictionary[s] = ServiceReference.Tuning.CurrentState.Knobs[knobID];
                    }
                    catch
                    {
                        knob = null;
                        return false;
                    }
                }
            }

            knob = _KnobLookupDictionary[s];

            return true;
        }

        /// <summary>
        /// Compares knobs in every category.
        /// </summary>
        private IDictionary<KnobID, ValueID> BuildProposalDictionary(KnobCompareMode compareMode)
        {
            return BuildProposalDictionary(compareMode, null);
        }

        /// <summary>
        /// Finds subscribed knobs whose observer value differs from the service's value, and builds
        /// the knob/value map that Propose sends. Active mode compares each observer's value with
        /// the proposed value, or the active one when nothing is proposed; the map takes the
        /// observer's value. Default mode compares the knob's current proposed-or-active value with
        /// its default; the map takes the default, and a knob without a default is skipped. At most
        /// one entry is made per knob. Knobs that can't be resolved are logged and skipped.
        /// </summary>
        private IDictionary<KnobID, ValueID> BuildProposalDictionary(KnobCompareMode compareMode, string filterCategoryName)
        {
            // Holds keys already added. If two observers of one knob both differ, only the first
            // in list order sets the proposed value.
            IDictionary<string, bool> kowWorkData = new Dictionary<string, bool>();
            IDictionary<KnobID, ValueID> proposalDictionary = new Dictionary<KnobID, ValueID>();
            List<IObserver> observerList;

            List<string> keyList;
            // Copies the keys under the lock so that the scan can call the service and observers
            // without holding it.
            lock (_ObserverDictionary)
            {
                keyList = _ObserverDictionary.Keys.ToList();
            }

            foreach (string key in keyList)
            {
                observerList = CopyObservers(key);
                // A key removed after the keys were copied gives null and is skipped.
                if (observerList == null)
                {
                    continue;
                }

                IKnob knob;
                if (TryGetKnob(key, out knob))
                {
                    foreach (IObserver o in observerList)
                    {
                        if (o is ITuningObserver)
                        {
                            // A null or empty filter matches every observer. Otherwise the
                            // category must match exactly, case included.
                            if (string.IsNullOrEmpty(filterCategoryName) ||
                                (string.Equals(filterCategoryName, (o as ITuningObserver).CategoryName)))
                            {
                                decimal? observerValue;
                                RemoteValue xtuValue;

                                if (KnobCompareMode.Active == compareMode)
                                {
                                    // Active mode compares the service's proposed value, or its
                                    // active one, with what the observer holds.
                                    xtuValue = knob.Values.Proposed ?? knob.Values.Active;
                                    observerValue = (o as ITuningObserver).Value;
                                }
                                else
                                {
                                    xtuValue = knob.Values.Default;
                                    // A knob without a default (an empty value) is left as it
                                    // is, as the server's profile proposal leaves it.
                                    if (xtuValue.ID.NaturalType == typeof(object))
                                    {
                                        continue;
                                    }
                                    // In Default mode the value compared with the default is the
                                    // service's current value, not the observer's.
                                    observerValue = (knob.Values.Proposed ?? knob.Values.Active).ID.Normalized;

                                    decimal? observerValue2 = (o as ITuningObserver).Value;
                                    // When the service is already at its default but the observer
                                    // shows something else, the observer is sent the default and
                                    // no entry is added. For example, with default 100, service
                                    // 100 and observer 120, the observer gets 100 and nothing is
                                    // proposed.
                                    if (xtuValue.ID.Normalized == observerValue && observerValue != null && observerValue2 != xtuValue.ID.Normalized)
                                    {
                                        try
                                        {
                                            IList<IValue> missedList = new List<IValue>();
                                            missedList.Add(new TuningValue(knob, xtuValue));
                                            ((IObserver) (o as ITuningObserver)).Notify(this, missedList);
                                        }
                                        catch (Exception ex)
                                        {
                                            LoggingManager.Post(AlertType.Warning, "TuningManager::Propose",
                                                                string.Format(
                                                                    "Error sending update notification to Observer '{0}'.",
                                                                    o.Name));
                                            LoggingManager.Post(AlertType.Warning, "TuningManager::Propose", ex);
                                        }
                                    }
                                }

                                // An entry is made only for a non-null value that differs. In
                                // Active mode an observer holding null adds nothing.
                                if ((observerValue != null) && (xtuValue.ID.Normalized != observerValue.Value))
                                {
                                    ValueID valueID;
                                    if (KnobCompareMode.Active == compareMode)
                                    {
                                        // Boolean knobs take a boolean, converted from the
                                        // decimal: 0 becomes false and any other value true. In
                                        // both modes the type comes from the knob's active value.
                                        if (knob.Values.Active.ID.NaturalType == typeof (bool))
                                        {
                                            valueID = new ValueID(Convert.ToBoolean(observerValue));
                                        }
                                        else
                                        {
                                            valueID = new ValueID(observerValue);
                                        }
                                    }
                                    else
                                    {
                                        // Default mode proposes the default's normalized value.
                                        if (knob.Values.Active.ID.NaturalType == typeof (bool))
                                        {
                                            valueID = new ValueID(Convert.ToBoolean(xtuValue.ID.Normalized));
                                        }
                                        else
                                        {
                                            valueID = new ValueID(xtuValue.ID.Normalized);
                                        }

                                    }

                                    if (!kowWorkData.ContainsKey(key))
                                    {
                                        proposalDictionary.Add(new KnobID(key), valueID);
                                        kowWorkData.Add(key, true);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The knob is subscribed to but can't be resolved from the cache or the
                    // service, so it is left out of the map.
                    LoggingManager.Post(AlertType.Warning, "TuningManager::BuildProposalDictionary", string.Format("Knob '{0}' is currently subscribed to but can't be found in either the knob cache or in XTU.", key));
                }
            }

            return proposalDictionary;
        }

        #region Autotune EventHandler

        /// <summary>
        /// Copies the observers under the lock and notifies them outside it. A session with time
        /// left, such as 0.5 minutes, is reported as Running; zero or less is reported as Stopping.
        /// Each observer gets its own status object.
        /// </summary>
        private void Tuning_AutoTuneProgressChanged(object sender, AutoTuneProgressChangedEventArgs e)
        {
            IList<IAutoTuneObserver> observerList;
            lock (_AutoTuningObserverList)
            {
                observerList = _AutoTuningObserverList.ToList();
            }

            AutoTuneStatusEnum inboundStatus = (e.CurrentSessionTimeRemaining.TotalMinutes > 0) ? AutoTuneStatusEnum.Running : AutoTuneStatusEnum.Stopping;

            foreach (IAutoTuneObserver observer in observerList)
            {
                observer.Notify(this, new AutoTuneStatus(e, inboundStatus));
            }
        }

        /// <summary>
        /// Forwards the completion to a copy of the auto-tune observers, each getting its own
        /// status object.
        /// </summary>
        void Tuning_AutoTuneCompleted(object sender, AutoTuneCompletedEventArgs e)
        {
            IList<IAutoTuneObserver> observerList;
            lock (_AutoTuningObserverList)
            {
                observerList = _AutoTuningObserverList.ToList();
            }

            foreach (IAutoTuneObserver observer in observerList)
            {
                observer.Notify(this, new AutoTuneStatus(e));
            }
        }

        #endregion

        /// <summary>
        /// Chooses what BuildProposalDictionary compares: the knob's default, or the observer's
        /// value against the knob's proposed-or-active value.
        /// </summary>
        private enum KnobCompareMode
        {
            Default,
            Active
        }
    }
}
