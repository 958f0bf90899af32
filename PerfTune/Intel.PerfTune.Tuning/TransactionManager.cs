using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Threading;
using System.Xml.Linq;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.Plugins;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Watchdog;
using Intel.Utilities;

namespace Intel.PerfTune.Tuning
{
    /// <summary>
    /// The server's tuning over the plugin manager's knobs. A proposal is validated by the knobs,
    /// then the knobs' dependency resolvers run until nothing changes and their orderers set the
    /// activation order; proposals add up until Activate or Discard. An invalid proposal leaves
    /// the earlier ones as they were. The auto-tune scripts come from the metadata
    /// (autoTuneConfiguration): each stage raises one knob a supported value at a time and checks
    /// each step with a stress test, stepping back when it fails. A step of a knob that needs a
    /// reboot is committed, and the auto-tune waits for the reboot: its session is kept in
    /// SessionFile, and Init after the reboot resumes it.
    /// </summary>
    public sealed class TransactionManager : MarshalByRefObject, ITuningInternal, ITransactionManager
    {
        /// <summary>
        /// Dependency resolution stops after this many passes even if the knobs keep changing.
        /// </summary>
        private const int MAX_RESOLVE_PASSES = 10;

        /// <summary>
        /// The auto-tune session waiting for a reboot.
        /// </summary>
        private static readonly string SessionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoTuneSession.bin");

        private SafeRemotingEventingHandler<ActiveStateChangedEventArgs> ActiveStateChangedEventHandler
                        = new SafeRemotingEventingHandler<ActiveStateChangedEventArgs>();

        private SafeRemotingEventingHandler<AutoTuneProgressChangedEventArgs> AutoTuneProgressChangedEventHandler
                        = new SafeRemotingEventingHandler<AutoTuneProgressChangedEventArgs>();

        private SafeRemotingEventingHandler<AutoTuneCompletedEventArgs> AutoTuneCompletedEventHandler
                        = new SafeRemotingEventingHandler<AutoTuneCompletedEventArgs>();

        /// <summary>
        /// Guards the knobs' data and m_State.
        /// </summary>
        private readonly object m_Lock = new object();
        private IDictionary<KnobID, Knob> m_Knobs;
        private State m_State;

        private List<IAutoTune> m_Scripts = new List<IAutoTune>();
        private Dictionary<AutoTuneID, XElement> m_ScriptElements = new Dictionary<AutoTuneID, XElement>();

        /// <summary>
        /// Guards the auto-tune session fields below.
        /// </summary>
        private readonly object m_AutoTuneLock = new object();
        private Thread m_AutoTuneThread;
        private AutoTuneID m_RunningAutoTune;
        private List<AutoTuneProgressChangedEventArgs> m_AutoTuneProgress = new List<AutoTuneProgressChangedEventArgs>();
        private AutoTuneCompletedEventArgs m_AutoTuneCompletion;
        private Session m_WaitingSession;
        private volatile bool m_CancelRequested;
        private ITesting m_Testing;
        private string m_RunningTest;
        private TestCompletedEventArgs m_TestResult;
        private ManualResetEvent m_TestDone;

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // Returning null gives this remote object an infinite lease.
            return null;
        }

        #region ITransactionManager

        /// <summary>
        /// Takes the knobs of the IPluginManager and the auto-tune scripts of the IMetadataManager
        /// registered with IoC, and resumes the auto-tune that waited for this boot; a second call
        /// does nothing.
        /// </summary>
        public void Init()
        {
            lock (m_Lock)
            {
                if (m_Knobs != null)
                {
                    return;
                }
                m_Knobs = IoC.Resolve<IPluginManager>().Knobs;
                m_State = new State { Knobs = m_Knobs.ToDictionary(k => k.Key, k => k.Value.Data), Valid = true };
                ResolveWithoutProposal();
                LoadScripts(IoC.Resolve<IMetadataManager>());
                Logger.Trace("TransactionManager initialized with {0} knobs and {1} auto-tune scripts.", m_Knobs.Count, m_Scripts.Count);
            }
            if (File.Exists(SessionFile))
            {
                ResumeAutoTune();
            }
        }

        /// <summary>
        /// Cancels a running auto-tune and waits for it to end.
        /// </summary>
        public void Shutdown()
        {
            Thread run = m_AutoTuneThread;
            if (run != null)
            {
                CancelAutoTuneAsync();
                run.Join();
            }
        }

        #endregion

        #region ITuning

        public IState CurrentState
        {
            get
            {
                lock (m_Lock)
                {
                    return Snapshot(true, new Dictionary<KnobID, string>());
                }
            }
        }

        public bool Propose(IDictionary<KnobID, ValueID> proposal, out IState result)
        {
            lock (m_Lock)
            {
                var before = m_Knobs.ToDictionary(k => k.Key, k => Tuple.Create(k.Value.Data.Proposed, k.Value.Data.Enabled));
                State state = new State { Knobs = m_State.Knobs, LastProposal = new Dictionary<KnobID, ValueID>(proposal), Valid = true };
                foreach (KeyValuePair<KnobID, ValueID> item in proposal)
                {
                    Knob knob;
                    string error = null;
                    if (!m_Knobs.TryGetValue(item.Key, out knob))
                    {
                        error = LogTools.Format("There is no knob {0}", item.Key);
                    }
                    else if (!knob.Data.Settable)
                    {
                        error = LogTools.Format("{0} can not be set", item.Key);
                    }
                    else if (!knob.Validate(item.Value))
                    {
                        error = LogTools.Format("{0} is not a supported value of {1}", item.Value, item.Key);
                    }

                    if (error == null)
                    {
                        knob.Propose(item.Value);
                    }
                    else
                    {
                        state.Valid = false;
                        state.Errors[item.Key] = error;
                    }
                }

                if (state.Valid)
                {
                    Resolve(state);
                }
                if (state.Valid)
                {
                    state.Ordered = false;
                    foreach (Knob knob in m_Knobs.Values)
                    {
                        knob.Order(ref state);
                    }
                }
                else
                {
                    Logger.TraceWarn("Proposal refused: {0}", string.Join("; ", state.Errors.Select(e => e.Key + ": " + e.Value)));
                    foreach (KeyValuePair<KnobID, Knob> knob in m_Knobs)
                    {
                        knob.Value.Data.Proposed = before[knob.Key].Item1;
                        knob.Value.Data.Enabled = before[knob.Key].Item2;
                    }
                }

                result = Snapshot(state.Valid, state.Errors);
                return state.Valid;
            }
        }

        /// <summary>
        /// Proposes the profile's values of the knobs this board has and can set; a value the
        /// profile holds none for (a knob without a default) is left out.
        /// </summary>
        public bool Propose(IProfile proposal, out IState result)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            lock (m_Lock)
            {
                var values = proposal.Values.Where(v => m_Knobs.ContainsKey(v.Key) && m_Knobs[v.Key].Data.Settable
                                                        && v.Value != null && v.Value.NaturalType != typeof(object));
                return Propose(values.ToDictionary(v => v.Key, v => v.Value), out result);
            }
        }

        /// <summary>
        /// Applies the proposed values in activation order (derived knobs last); a knob that needs
        /// a reboot has its value committed for the next boot instead. A value equal to the one in
        /// effect is not sent again. When a knob fails, the rest of the proposal is dropped and the
        /// error thrown; ActiveStateChanged is raised either way.
        /// </summary>
        public void Activate()
        {
            try
            {
                lock (m_Lock)
                {
                    var pending = m_Knobs.Values.Where(k => k.Data.Proposed != null)
                                                .OrderBy(k => k is DerivedKnob).ThenBy(k => k.Data.ActivationOrder).ToList();
                    try
                    {
                        foreach (Knob knob in pending)
                        {
                            KnobData data = knob.Data;
                            KnobValue current = data.RebootRequired ? (data.Committed ?? data.Active) : data.Active;
                            if (data.Proposed.ID.Equals(current.ID))
                            {
                                data.Proposed = null;
                                continue;
                            }
                            Logger.Trace("Activating {0} = {1}{2}", data.Configuration.ID, data.Proposed, data.RebootRequired ? " (committed for the next boot)" : "");
                            knob.Activate(data.RebootRequired);
                        }
                    }
                    finally
                    {
                        foreach (Knob knob in pending)
                        {
                            knob.Data.Proposed = null;
                        }
                    }
                }
            }
            finally
            {
                ActiveStateChangedEventHandler.Invoke(this, new ActiveStateChangedEventArgs(CurrentState));
            }
        }

        /// <summary>
        /// Commits the proposed values that need a reboot, asks the watchdog (IWatchdog, when IoC
        /// has one) to guard the next boot, then asks the operating system for a restart (WMI's
        /// Win32_OperatingSystem.Reboot, with the shutdown privilege the service holds). Where
        /// WMI is missing, as under Mono, the request fails and is logged.
        /// </summary>
        public void Reboot()
        {
            lock (m_Lock)
            {
                foreach (Knob knob in m_Knobs.Values.Where(k => k.Data.Proposed != null && k.Data.RebootRequired)
                                                    .OrderBy(k => k.Data.ActivationOrder).ToList())
                {
                    knob.Activate(true);
                }
            }
            try
            {
                IWatchdog watchdog = IoC.Resolve<IWatchdog>();
                if (watchdog != null && watchdog.BootSupport)
                {
                    watchdog.EnableOnNextBoot();
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarn("The watchdog is not armed for the next boot: {0}", ex.Message);
            }
            try
            {
                using (ManagementClass os = new ManagementClass("Win32_OperatingSystem"))
                {
                    os.Scope.Options.EnablePrivileges = true;
                    foreach (ManagementObject instance in os.GetInstances())
                    {
                        instance.InvokeMethod("Reboot", null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarn("No restart was requested: {0}", ex.Message);
            }
        }

        public void Discard(out IState result)
        {
            lock (m_Lock)
            {
                ResolveWithoutProposal();
                result = Snapshot(true, new Dictionary<KnobID, string>());
            }
        }

        public event EventHandler<ActiveStateChangedEventArgs> ActiveStateChanged
        {
            add { ActiveStateChangedEventHandler.EventHandler += value; }
            remove { ActiveStateChangedEventHandler.EventHandler -= value; }
        }

        #endregion

        #region Proposal helpers

        /// <summary>
        /// A copy of the state over the knobs' data; the client receives it by value.
        /// </summary>
        private State Snapshot(bool valid, IDictionary<KnobID, string> errors)
        {
            return new State { Knobs = new Dictionary<KnobID, KnobData>(m_State.Knobs), Valid = valid, Errors = new Dictionary<KnobID, string>(errors) };
        }

        /// <summary>
        /// Runs every knob's dependency resolver until the proposed values and enabled flags stop
        /// changing. A resolver that throws makes the state invalid with its message.
        /// </summary>
        private void Resolve(State state)
        {
            for (int pass = 0; pass < MAX_RESOLVE_PASSES && state.Valid; pass++)
            {
                var before = m_Knobs.Values.Select(k => Tuple.Create(k.Data.Proposed == null ? null : k.Data.Proposed.ID, k.Data.Enabled)).ToList();
                foreach (KeyValuePair<KnobID, Knob> knob in m_Knobs)
                {
                    try
                    {
                        knob.Value.ResolveDependencies(ref state);
                    }
                    catch (Exception ex)
                    {
                        state.Valid = false;
                        state.Errors[knob.Key] = ex.Message;
                    }
                }
                if (before.SequenceEqual(m_Knobs.Values.Select(k => Tuple.Create(k.Data.Proposed == null ? null : k.Data.Proposed.ID, k.Data.Enabled))))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Drops every proposed value and lets the resolvers set the knobs' enabled flags from the
        /// active values; what they propose on the way is dropped too.
        /// </summary>
        private void ResolveWithoutProposal()
        {
            foreach (Knob knob in m_Knobs.Values)
            {
                knob.Data.Proposed = null;
            }
            Resolve(new State { Knobs = m_State.Knobs, Valid = true });
            foreach (Knob knob in m_Knobs.Values)
            {
                knob.Data.Proposed = null;
            }
        }

        #endregion

        #region IAutoTuning

        public IList<IAutoTune> AutoTuneScripts
        {
            get { return m_Scripts; }
        }

        public AutoTuneID RunningAutoTune
        {
            get { lock (m_AutoTuneLock) { return m_RunningAutoTune; } }
        }

        public IList<AutoTuneProgressChangedEventArgs> AutoTuneProgress
        {
            get { lock (m_AutoTuneLock) { return m_AutoTuneProgress.ToList(); } }
        }

        public AutoTuneCompletedEventArgs AutoTuneCompletion
        {
            get { lock (m_AutoTuneLock) { return m_AutoTuneCompletion; } }
        }

        public IAutoTunePreview PreviewAutoTune(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec, IDictionary<ParamID, ValueID> config)
        {
            XElement time, spec;
            List<XElement> stages = Stages(Find(script, tuningTime, voltageSpec, out time, out spec));
            lock (m_Lock)
            {
                return new AutoTunePreview(VoltageLimits(stages, spec), stages.Select(s => (string)s.Attribute("name")).ToList());
            }
        }

        /// <summary>
        /// Starts the script's stages on a thread of their own; throws when one runs already or
        /// the script, time or voltage choice is unknown. config goes to each stress test.
        /// </summary>
        public void AutoTuneAsync(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec, IDictionary<ParamID, ValueID> config)
        {
            XElement time, spec;
            List<XElement> stages = Stages(Find(script, tuningTime, voltageSpec, out time, out spec));
            Session session = new Session
            {
                Input = new AutoTuneInput(script, tuningTime, voltageSpec),
                HighEstimate = Span(time, "high"),
                StressTime = Span(time, "stressTime"),
                Config = config
            };
            lock (m_Lock)
            {
                session.Limits = VoltageLimits(stages, spec);
            }
            ITesting testing = IoC.Resolve<ITesting>();
            if (testing == null)
            {
                throw new InvalidOperationException("The server has no stress tests.");
            }
            lock (m_AutoTuneLock)
            {
                if (m_RunningAutoTune != null)
                {
                    throw new InvalidOperationException("An auto-tune is running already.");
                }
                StartAutoTune(session, stages, testing);
            }
        }

        /// <summary>
        /// Asks the running auto-tune to stop; the stress test running is cancelled, the step it
        /// checked (or waits for a reboot to check) is taken back and the auto-tune completes as
        /// cancelled.
        /// </summary>
        public void CancelAutoTuneAsync()
        {
            string test;
            Session waiting;
            lock (m_AutoTuneLock)
            {
                waiting = m_WaitingSession;
                m_WaitingSession = null;
                if (waiting == null && m_AutoTuneThread == null)
                {
                    return;
                }
                m_CancelRequested = true;
                test = m_RunningTest;
            }
            if (waiting == null)
            {
                CancelTest(test);
                return;
            }
            Apply(m_Knobs[waiting.Knob], waiting.Good);
            Log(waiting, new uint[0], "Cancelled; {0} back to {1}", waiting.Knob, Show(waiting.Good));
            Complete(waiting, AutoTuneResultStatus.Cancelled);
        }

        public event EventHandler<AutoTuneProgressChangedEventArgs> AutoTuneProgressChanged
        {
            add { AutoTuneProgressChangedEventHandler.EventHandler += value; }
            remove { AutoTuneProgressChangedEventHandler.EventHandler -= value; }
        }

        public event EventHandler<AutoTuneCompletedEventArgs> AutoTuneCompleted
        {
            add { AutoTuneCompletedEventHandler.EventHandler += value; }
            remove { AutoTuneCompletedEventHandler.EventHandler -= value; }
        }

        #endregion

        #region Auto-tune

        /// <summary>
        /// A running auto-tune: what it was asked for, since when, and its log; while it waits for a
        /// reboot, also the stage and step, the knob and its last good and its committed value.
        /// </summary>
        [Serializable]
        private sealed class Session
        {
            public AutoTuneInput Input;
            public string Id = Guid.NewGuid().ToString();
            public DateTime Started = DateTime.Now;
            public TimeSpan HighEstimate;
            public TimeSpan StressTime;
            public string Stage;
            public List<IAutoTuneLogItem> Log = new List<IAutoTuneLogItem>();
            public IDictionary<KnobID, IValue> Limits;
            public IDictionary<ParamID, ValueID> Config;
            public int StageIndex;
            public uint Step;
            public KnobID Knob;
            public KnobValue Good;
            public KnobValue Tried;
            public KnobValue Voltage;
        }

        private void StartAutoTune(Session session, List<XElement> stages, ITesting testing)
        {
            m_Testing = testing;
            m_RunningAutoTune = session.Input.ScriptIdentifier;
            m_AutoTuneProgress = new List<AutoTuneProgressChangedEventArgs>();
            m_AutoTuneCompletion = null;
            m_CancelRequested = false;
            m_AutoTuneThread = new Thread(() => RunAutoTune(session, stages)) { IsBackground = true, Name = "AutoTune" };
            m_AutoTuneThread.Start();
        }

        /// <summary>
        /// Runs on the session kept in SessionFile, from the step that waited for this boot.
        /// </summary>
        private void ResumeAutoTune()
        {
            try
            {
                Session session;
                using (Stream stream = File.OpenRead(SessionFile))
                {
                    session = (Session)new BinaryFormatter().Deserialize(stream);
                }
                XElement time, spec;
                List<XElement> stages = Stages(Find(session.Input.ScriptIdentifier, session.Input.TuningTimeSpecification, session.Input.VoltageSpecification, out time, out spec));
                lock (m_AutoTuneLock)
                {
                    StartAutoTune(session, stages, IoC.Resolve<ITesting>() ?? throw new InvalidOperationException("The server has no stress tests."));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError("The auto-tune that waited for this boot can not resume: {0}", LogTools.ExceptionDump(ex));
                File.Delete(SessionFile);
            }
        }

        /// <summary>
        /// Reads the scripts of the metadata's autoTuneConfiguration; a script none of whose
        /// stages this board can tune is not offered.
        /// </summary>
        private void LoadScripts(IMetadataManager metadata)
        {
            XNamespace ns = metadata.DefaultNamespace;
            foreach (XElement script in metadata.GetMetadataSection(ns + "autoTuneConfiguration").Elements(ns + "autoTune"))
            {
                if (Stages(script).Count == 0)
                {
                    continue;
                }
                AutoTuneID id = new AutoTuneID((string)script.Attribute("id"));
                m_ScriptElements[id] = script;
                m_Scripts.Add(new AutoTune(id, metadata.ReadXmlMetadata(script.Element(ns + "metadata")),
                    script.Elements(ns + "tuningTime").Select(t => (ITuningTime)new TuningTime(new TuningTimeID((string)t.Attribute("id")),
                        Span(t, "low"), Span(t, "high"), metadata.ReadXmlMetadata(t.Element(ns + "metadata")))).ToList(),
                    script.Elements(ns + "voltageSpecification").Select(v => (IVoltageSpecification)new VoltageSpecification(new VoltageSpecID((string)v.Attribute("id")),
                        metadata.ReadXmlMetadata(v.Element(ns + "metadata")))).ToList()));
            }
        }

        private static TimeSpan Span(XElement element, string attribute)
        {
            return TimeSpan.Parse((string)element.Attribute(attribute), CultureInfo.InvariantCulture);
        }

        private XElement Find(AutoTuneID script, TuningTimeID tuningTime, VoltageSpecID voltageSpec, out XElement time, out XElement spec)
        {
            XElement element;
            if (script == null || !m_ScriptElements.TryGetValue(script, out element))
            {
                throw new ArgumentException("Unknown auto-tune script " + script, "script");
            }
            XNamespace ns = element.Name.Namespace;
            time = element.Elements(ns + "tuningTime").FirstOrDefault(t => (string)t.Attribute("id") == Convert.ToString(tuningTime))
                   ?? throw new ArgumentException("Unknown tuning time " + tuningTime, "tuningTime");
            spec = element.Elements(ns + "voltageSpecification").FirstOrDefault(v => (string)v.Attribute("id") == Convert.ToString(voltageSpec))
                   ?? throw new ArgumentException("Unknown voltage specification " + voltageSpec, "voltageSpec");
            return element;
        }

        /// <summary>
        /// The stages of a script whose knob this board has and can set.
        /// </summary>
        private List<XElement> Stages(XElement script)
        {
            lock (m_Lock)
            {
                return script.Elements(script.Name.Namespace + "stage").Where(s =>
                {
                    Knob knob;
                    return m_Knobs.TryGetValue(new KnobID((string)s.Attribute("knob")), out knob) && knob.Data.Settable;
                }).ToList();
            }
        }

        /// <summary>
        /// The highest value each voltage knob of the stages may be raised to: the highest
        /// supported value at most the specification's margin above the knob's default (else its
        /// boot or active value).
        /// </summary>
        private IDictionary<KnobID, IValue> VoltageLimits(IEnumerable<XElement> stages, XElement spec)
        {
            decimal margin = (decimal)spec.Attribute("margin");
            var limits = new Dictionary<KnobID, IValue>();
            foreach (string id in stages.Select(s => (string)s.Attribute("voltage")).Where(v => v != null).Distinct())
            {
                Knob knob;
                if (m_Knobs.TryGetValue(new KnobID(id), out knob))
                {
                    KnobValue reference = new[] { knob.Data.Default, knob.Data.Boot, knob.Data.Active }.First(v => v != null && v.Operand.HasValue);
                    decimal highest = reference.Operand.Value * (1 + margin);
                    limits[knob.Data.Configuration.ID] = knob.Data.SupportedValues.Where(v => v.Operand <= highest).DefaultIfEmpty(reference).Max();
                }
            }
            return limits;
        }

        private void RunAutoTune(Session session, List<XElement> stages)
        {
            AutoTuneResultStatus? status = AutoTuneResultStatus.Succeeded;
            m_Testing.TestCompleted += OnTestCompleted;
            try
            {
                if (session.Tried == null)
                {
                    Log(session, new uint[0], "Auto-tune {0} started: tuning time {1}, voltage {2}", session.Input.ScriptIdentifier, session.Input.TuningTimeSpecification, session.Input.VoltageSpecification);
                }
                Progress(session, session.Tried == null ? "Starting" : "Resuming after the reboot", TimeSpan.Zero);
                for (int i = session.StageIndex; i < stages.Count && status == AutoTuneResultStatus.Succeeded; i++)
                {
                    session.StageIndex = i;
                    status = RunStage(session, (uint)(i + 1), stages[i]);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError("Auto-tune failed: {0}", LogTools.ExceptionDump(ex));
                Log(session, new uint[0], "Auto-tune failed: {0}", ex.Message);
                status = AutoTuneResultStatus.Failed;
            }
            finally
            {
                m_Testing.TestCompleted -= OnTestCompleted;
            }

            if (status == null)
            {
                lock (m_AutoTuneLock)
                {
                    m_WaitingSession = session;
                    m_AutoTuneThread = null;
                }
                return;
            }
            Complete(session, status.Value);
        }

        private void Complete(Session session, AutoTuneResultStatus status)
        {
            Log(session, new uint[0], "Auto-tune {0}", status);
            File.Delete(SessionFile);
            var completed = new AutoTuneCompletedEventArgs
            {
                Status = status,
                ElapsedTime = DateTime.Now - session.Started,
                AutoTuneInput = session.Input,
                Log = session.Log.ToList(),
                AutoTuneStarted = session.Started
            };
            lock (m_AutoTuneLock)
            {
                m_AutoTuneCompletion = completed;
                m_RunningAutoTune = null;
                m_AutoTuneThread = null;
            }
            AutoTuneCompletedEventHandler.Invoke(this, completed);
        }

        /// <summary>
        /// Raises the stage's knob one supported value at a time while the stress test passes.
        /// After a failure the knob steps back to the last value that passed, and the stage's
        /// voltage knob, while under its limit, is raised one value for another try. A step that
        /// needs a reboot is kept in SessionFile and null returned; after the reboot the step is
        /// tested when the knob booted at its value, and failed when not.
        /// </summary>
        private AutoTuneResultStatus? RunStage(Session session, uint stage, XElement element)
        {
            Knob knob = m_Knobs[new KnobID((string)element.Attribute("knob"))];
            Knob voltage = null;
            if (element.Attribute("voltage") != null)
            {
                m_Knobs.TryGetValue(new KnobID((string)element.Attribute("voltage")), out voltage);
            }
            TestID test = new TestID((string)element.Attribute("test"));
            KnobID id = knob.Data.Configuration.ID;
            session.Stage = (string)element.Attribute("name");

            bool resumed = session.Tried != null;
            KnobValue good = resumed ? session.Good : knob.Data.Active;
            KnobValue next = session.Tried;
            uint first = resumed ? session.Step : 1;
            if (!resumed)
            {
                Log(session, new[] { stage }, "Stage {0}: {1}", stage, session.Stage);
            }
            else if (voltage != null && session.Voltage != null)
            {
                // the voltage raised before the reboot
                Apply(voltage, session.Voltage);
            }
            session.Tried = null;
            for (uint step = first; ; step++)
            {
                uint[] author = { stage, step };
                if (next == null)
                {
                    next = knob.Data.SupportedValues.Where(v => v > good).DefaultIfEmpty().Min();
                    if (next == null)
                    {
                        Log(session, author, "{0} is at its highest value, {1}", id, Show(good));
                        return AutoTuneResultStatus.Succeeded;
                    }
                    if (m_CancelRequested)
                    {
                        return AutoTuneResultStatus.Cancelled;
                    }

                    Apply(knob, next);
                    Log(session, author, "{0} raised to {1}", id, Show(next));
                    if (RebootPending)
                    {
                        session.Knob = id;
                        session.Good = good;
                        session.Tried = next;
                        session.Step = step;
                        session.Voltage = voltage == null ? null : voltage.Data.Active;
                        WaitForReboot(session, author);
                        return null;
                    }
                }

                TestCompletedEventArgs result = null;
                if (!next.ID.Equals(knob.Data.Active.ID))
                {
                    Log(session, author, "{0} did not boot at {1}", id, Show(next));
                }
                else
                {
                    result = Stress(session, test, session.Config, LogTools.Format("Testing {0} at {1}", id, Show(next)));
                }
                if (result != null && (result.Cancelled || m_CancelRequested))
                {
                    Apply(knob, good);
                    Log(session, author, "Cancelled; {0} back to {1}", id, Show(good));
                    return AutoTuneResultStatus.Cancelled;
                }
                if (result != null && result.Pass)
                {
                    Log(session, author, "{0} at {1} passed the {2}", id, Show(next), test);
                    good = next;
                    next = null;
                    continue;
                }

                Apply(knob, good);
                Log(session, author, "{0} at {1} failed{2}; stepped back to {3}", id, Show(next), result == null ? "" : " the " + test, Show(good));
                next = null;
                KnobValue more = null;
                if (voltage != null && session.Limits.ContainsKey(voltage.Data.Configuration.ID))
                {
                    KnobValue limit = (KnobValue)session.Limits[voltage.Data.Configuration.ID];
                    more = voltage.Data.SupportedValues.Where(v => v > voltage.Data.Active && !(v > limit)).DefaultIfEmpty().Min();
                }
                if (more == null)
                {
                    return AutoTuneResultStatus.Succeeded;
                }
                Apply(voltage, more);
                Log(session, author, "{0} raised to {1}", voltage.Data.Configuration.ID, Show(more));
            }
        }

        private bool RebootPending
        {
            get { lock (m_Lock) { return m_State.RebootRequired; } }
        }

        /// <summary>
        /// Keeps the session in SessionFile, then arms the watchdog and asks for the reboot that
        /// brings the session's tried value into effect.
        /// </summary>
        private void WaitForReboot(Session session, uint[] author)
        {
            Log(session, author, "Waiting for a reboot to test {0} at {1}", session.Knob, Show(session.Tried));
            using (Stream stream = File.Create(SessionFile))
            {
                new BinaryFormatter().Serialize(stream, session);
            }
            Reboot();
            Progress(session, "Waiting for a reboot", TimeSpan.Zero);
        }

        private static string Show(KnobValue value)
        {
            return value.Display ?? value.ToString();
        }

        /// <summary>
        /// Proposes and activates one knob's value; throws when the proposal is refused.
        /// </summary>
        private void Apply(Knob knob, KnobValue value)
        {
            IState state;
            if (!Propose(new Dictionary<KnobID, ValueID> { { knob.Data.Configuration.ID, value.ID } }, out state))
            {
                throw new InvalidOperationException(string.Join("; ", state.Errors.Select(e => e.Key + ": " + e.Value)));
            }
            Activate();
        }

        /// <summary>
        /// Runs the stress test for the tuning time's stress time and waits for its result.
        /// </summary>
        private TestCompletedEventArgs Stress(Session session, TestID test, IDictionary<ParamID, ValueID> config, string task)
        {
            string userState = Guid.NewGuid().ToString();
            var done = new ManualResetEvent(false);
            lock (m_AutoTuneLock)
            {
                m_RunningTest = userState;
                m_TestResult = null;
                m_TestDone = done;
            }
            Progress(session, task, session.StressTime);
            m_Testing.TestAsync(test, userState, session.StressTime, config);
            if (m_CancelRequested)
            {
                CancelTest(userState);
            }
            done.WaitOne();
            lock (m_AutoTuneLock)
            {
                m_RunningTest = null;
                return m_TestResult;
            }
        }

        private void OnTestCompleted(object sender, TestCompletedEventArgs e)
        {
            lock (m_AutoTuneLock)
            {
                if (m_RunningTest != null && e.UserState == m_RunningTest)
                {
                    m_TestResult = e;
                    m_TestDone.Set();
                }
            }
        }

        private void CancelTest(string userState)
        {
            if (userState == null)
            {
                return;
            }
            try
            {
                m_Testing.CancelAsync(userState);
            }
            catch (InvalidOperationException)
            {
                // The test has ended or not started yet; the run checks the cancel request itself.
            }
        }

        private void Log(Session session, uint[] author, string format, params object[] args)
        {
            string text = LogTools.Format(format, args);
            Logger.Trace("Auto-tune: {0}", text);
            session.Log.Add(new AutoTuneLogItem(author, text));
        }

        private void Progress(Session session, string task, TimeSpan taskRemaining)
        {
            TimeSpan remaining = session.HighEstimate - (DateTime.Now - session.Started);
            var args = new AutoTuneProgressChangedEventArgs
            {
                AutoTuneInput = session.Input,
                AutoTuneLog = session.Log.ToList(),
                AutoTuneSessionId = session.Id,
                AutoTuneStarted = session.Started,
                CurrentSessionTimeRemaining = remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero,
                CurrentTaskTimeRemaining = taskRemaining,
                CurrentStageDescription = session.Stage,
                CurrentTaskDescription = task
            };
            lock (m_AutoTuneLock)
            {
                m_AutoTuneProgress.Add(args);
            }
            AutoTuneProgressChangedEventHandler.Invoke(this, args);
        }

        #endregion
    }
}
