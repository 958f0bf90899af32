using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.VirtualDevices;
using ProcessorDetails = Intel.PerfTune.ServerUtilities.ProcessorDetails;
using Intel.Utilities;
using Intel.PerfTune.Monitoring;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Instrumentation;
using Microsoft.Practices.Unity;
using Intel.PerfTune.ServerUtilities;

namespace Intel.PerfTune.Plugins
{
    /// <summary>
    /// PluginManager inherits from GenericCommandHandler to tie into the Virtual
    /// Device Control Protocol (VDCP.)  It overrides the default
    /// _InitializationResponse method to field the initialization data flow.
    /// </summary>    
    public class PluginManager : GenericCommandHandler, IPluginManager, IKnobAssociations, IDisposable
    {
        /// <summary>
        /// Dictionaries to hold Knobs and their initialization errors.
        /// </summary>
        private IDictionary<KnobID, Knob> m_Knobs = new Dictionary<KnobID, Knob>();
        private object m_KnobLock = new object();
        private Dictionary<KnobID, string> m_initErrors = new Dictionary<KnobID, string>();

        /// <summary>
        /// Collection of Monitors
        /// </summary>
        private SortedDictionary<MonitorID, IMonitoringImpl> m_Monitors = new SortedDictionary<MonitorID, IMonitoringImpl>();
        private Dictionary<ItemId, RemotingBoundary2.IMonitor> m_MonitorInfo = new Dictionary<ItemId, RemotingBoundary2.IMonitor>();

        /// <summary>
        /// Track initialization state
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Monitor implementation that uses the VDCP
        /// </summary>
        private VdcpMonitorImpl m_VdcpMonitorImpl = new VdcpMonitorImpl();

        /// <summary>
        /// Monitor implementation that leverages CPUTool and MonitorImpl
        /// </summary>
        private CpuMonitorImpl m_CpuMonitorImpl = new CpuMonitorImpl();

        /// <summary>
        /// Configurator for Knobs
        /// </summary>
        private IKnobConfigurator m_Configurator;

        /// <summary>
        /// ItemID to KnobID mapping
        /// </summary>
        private static Dictionary<ItemId, KnobID> hardwareKnobIDs =
            new Dictionary<ItemId, KnobID>()
            {
                {ItemId.HOST_CLOCK_FREQUENCY,new KnobID("HostClockFrequency")},
                {ItemId.MAX_NON_TURBO_RATIO,new KnobID("MaxNonTurboRatio")},
                {ItemId.CPU_VOLTAGE,new KnobID("CPUCoreVoltage")},
                {ItemId.UNCORE_VOLTAGE,new KnobID("UncoreVoltage")},
                {ItemId.MEMORY_VOLTAGE,new KnobID("MemoryVoltage")},
                {ItemId.PCH_VOLTAGE,new KnobID("PCHVoltage")},
                {ItemId.ICH_VOLTAGE,new KnobID("ICHVoltage")},
                {ItemId.IOH_VOLTAGE,new KnobID("IOHVoltage")},
                {ItemId.QPI_VOLTAGE,new KnobID("QPIVoltage")},
                {ItemId.TURBO_MODE_ENABLE,new KnobID("TurboModeEnable")},
                {ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO,new KnobID("MaxTurboRatio1Core")},
                {ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO,new KnobID("MaxTurboRatio2Core")},
                {ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO,new KnobID("MaxTurboRatio3Core")},
                {ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO,new KnobID("MaxTurboRatio4Core")},
                {ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO,new KnobID("MaxTurboRatio5Core")},
                {ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO,new KnobID("MaxTurboRatio6Core")},
                {ItemId.TURBO_MODE_CURRENT_LIMITER,new KnobID("TurboCurrentLimiter")},
                {ItemId.TURBO_MODE_CURRENT_MAX,new KnobID("TurboCurrentMax")},
                {ItemId.TURBO_MODE_POWER_MAX,new KnobID("TurboPowerMax")},
                {ItemId.EIST_ENABLE,new KnobID("EISTEnable")},
                {ItemId.MEMORY_MULTIPLIER,new KnobID("MemoryMultiplier")},
                {ItemId.UNCORE_MULTIPLIER,new KnobID("UncoreMultiplier")},
                {ItemId.QPI_MULTIPLIER,new KnobID("QPIMultiplier")},
                {ItemId.TCL,new KnobID("tCL")},
                {ItemId.TRCD,new KnobID("tRCD")},
                {ItemId.TRP,new KnobID("tRP")},
                {ItemId.TRAS,new KnobID("tRAS")},
                {ItemId.MEM_COMMANDS_PER_CLOCK,new KnobID("CMDRate")},
                {ItemId.TWR,new KnobID("tWR")},
                {ItemId.TRFC,new KnobID("tRFC")},
                {ItemId.TRRD,new KnobID("tRRD")},
                {ItemId.TFAW,new KnobID("tFAW")},
                {ItemId.TRC,new KnobID("tRC")},
                {ItemId.TWTR,new KnobID("tWTR")},
                {ItemId.TRTP,new KnobID("tRTP")},
                {ItemId.PCI_FREQUENCY,new KnobID("PCIFreq")},
                {ItemId.PCIE_FREQUENCY,new KnobID("PCIeFreq")}
            };

        #region NOTIFY   
        /// <summary>
        /// Support the Unity InjectionMethodAttribute to handle initialization
        /// of this component.  Called on resolution of the type.
        /// </summary>
        [InjectionMethod]
        public void Init()
        {
            // Bail early if this is called more than once
            if (initialized)
                return;

            // Necessary components
            m_Configurator = IoC.Resolve<IKnobConfigurator>();
            m_VdCommandProcessor = IoC.Resolve<IVirtualDeviceCommandProcessor>();

            LoggerBase<Logger>.Trace("Initializing tuneable hardware knobs");

            // Build initial list of ItemId's this component is supposed to
            // provide.  Some come through VDCP, some are Knobs this PluginManager 
            // will implement itself.
            foreach (ItemId item in hardwareKnobIDs.Keys)
            {
                // QPI items are registered only on the two named codenames; on other processors
                // they never enter m_ItemInitList, so completion does not wait on them.
                switch (item)
                {
                    case ItemId.QPI_MULTIPLIER:
                    case ItemId.QPI_VOLTAGE:
                        // only supported in Nehalem processors, not Lynnfield
                        if (ProcessorDetails.ProcessorDetails.Codename == "Bloomfield" ||
                            ProcessorDetails.ProcessorDetails.Codename == "Gulftown")
                        {
                            m_ItemInitList.Add(item, InitStatus.NOT_INITIALIZED);
                        }
                        break;
                    default:
                        m_ItemInitList.Add(item, InitStatus.NOT_INITIALIZED);
                        break;
                }
            }

            LoggerBase<Logger>.Trace("Initializing cooling hardware knobs");

            // Specific items handled outside VDCP
            m_ItemInitList.Add(ItemId.THERMAL_MODE, InitStatus.NOT_INITIALIZED);
            // These loops rely on each ItemId range being contiguous in the enum; Add throws if
            // any value here duplicates one already registered.
            for (ItemId i = ItemId.RESERVED_ITEM_FANCONTROLLER_START; i <= ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_END; ++i)
                m_ItemInitList.Add(i, InitStatus.NOT_INITIALIZED);
            for (ItemId i = ItemId.RESERVED_MONITOR_FAN_SPEED_START; i <= ItemId.RESERVED_MONITOR_FAN_SPEED_END; ++i)
                m_ItemInitList.Add(i, InitStatus.NOT_INITIALIZED);
            for (ItemId i = ItemId.RESERVED_ITEM_TEMP_START; i <= ItemId.RESERVED_ITEM_TEMP_END; ++i)
                m_ItemInitList.Add(i, InitStatus.NOT_INITIALIZED);
            for (ItemId i = ItemId.RESERVED_MONITOR_TEMPERATURE_START; i <= ItemId.RESERVED_MONITOR_TEMPERATURE_END; ++i)
                m_ItemInitList.Add(i, InitStatus.NOT_INITIALIZED);
            for (ItemId i = ItemId.RESERVED_MONITOR_VOLT_START; i <= ItemId.RESERVED_MONITOR_VOLT_END; ++i)
                m_ItemInitList.Add(i, InitStatus.NOT_INITIALIZED);

            // Call common initialization handler, which handles OnInitialized callback
            _CommonInitHandler();

            LoggerBase<Logger>.Trace("Initializing non-vdcp based monitors.");
            InitializeCustomMonitors();

            // Initialization phase completed for all monitors and knobs that come through VDCP

            // Add remaining knobs provided in PerfTune2
            m_Knobs = m_Knobs.OrderBy(k => k.Key).ToDictionary(k => k.Key, v => v.Value);

            // Cooling matching runs after custom monitors and the VDCP phase so m_MonitorInfo and
            // the knob set hold what has arrived so far.
            CoolingKnobs.MatchKnobs();
            CoolingKnobs.MatchMonitors(m_MonitorInfo);

            // XMP is added only when its Initialize accepts the existing knobs, so it must come
            // after the hardware knobs are in m_Knobs.
            KnobID xmpId = new KnobID("XMP");
            XMPKnob xmpKnob = new XMPKnob(m_Configurator.GetConfiguration(xmpId));
            if (xmpKnob.Initialize(m_Knobs))
                m_Knobs.Add(xmpId, xmpKnob);

            LoggerBase<Logger>.Trace("Initializing derived knobs");
            // Derived, dependency and order configuration run in this order on the full set, each
            // able to replace m_Knobs through ref.
            DerivedConfigurator.Configure(m_Configurator, ref m_Knobs);
            LoggerBase<Logger>.Trace("Setting dependency resolution methods");
            DependencyConfigurator.Configure(ref m_Knobs);
            LoggerBase<Logger>.Trace("Setting order methods");
            OrderConfigurator.Configure(ref m_Knobs);
            LoggerBase<Logger>.Trace("Initialization of knobs completed");

            // Set only at the end, so an exception partway through leaves initialized false and a
            // later call would re-add items and throw on duplicates.
            initialized = true;
        }

        /// <summary>
        /// Override default VDCP handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="IdOfEvent"></param>
        /// <param name="IdOfItem"></param>
        /// <param name="ReturnValue"></param>
        protected override void _InitializationResponse(
            IVirtualDeviceCommandMessage sender,
            EventId IdOfEvent,
            ItemId IdOfItem,
            ErrorTypes status,
            object ReturnValue,
            List<Exception> ErrorInfo)
        {
            // Any exception below resets k to null so a failed item adds no knob but still counts
            // as answered further down.
            Knob k = null; // using var scoping outside try block for error handling

            try
            {
                // Type checks go from most specific to least: the deferred check comes before
                // IInitializedSetting so a deferred setting is not built as a vanilla knob.
                if (ReturnValue is CommonDefs.IMonitor)
                {
                    InitializeMonitor(IdOfItem, ReturnValue as CommonDefs.IMonitor);
                }
                else if (ReturnValue is IInitializedSettingDeferred)
                {
                    k = InitializeDeferredKnob(IdOfItem, ReturnValue as IInitializedSettingDeferred);
                }
                else if (ReturnValue is IInitializedSetting)
                {
                    k = InitializeKnob(IdOfItem, ReturnValue as IInitializedSetting);
                }
                else
                {
                    string msg = LogTools.Format("Unknown response type for ItemID {0}", IdOfItem);
                    LoggerBase<Logger>.TraceError(msg);
                }
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("Initialization error for ItemID {0}", IdOfItem);
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                // No knob added
                k = null;
            }

            // Continue even if exceptions were thrown in the try block.
            //  But don't add the knob to the list of Knobs if its init routine
            //  blew up.

            if (k != null)
            {
                // Knob additions are serialized on m_KnobLock, separate from the m_InitObject lock
                // that guards init status.
                lock (m_KnobLock)
                {
                    // Add throws on a duplicate ID; a second response producing the same ID lands
                    // in the catch-free path here and escapes this handler, leaving the item's
                    // init status unchanged.
                    m_Knobs.Add(k.Data.Configuration.ID, k);

                    if(status != ErrorTypes.NoError)
                    {
                        LoggerBase<Logger>.TraceError("_InitializationResponse {0} error for ItemId {1}", status.ToString(), IdOfItem.ToString());
                        foreach (Exception ex in ErrorInfo)
                        {
                            LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                        }
                        // Only the first exception's message is kept per knob; a non-None status
                        // with an empty ErrorInfo makes First throw, and a repeat ID makes Add
                        // throw.
                        m_initErrors.Add(k.Data.Configuration.ID, ErrorInfo.First().Message); 
                    }

                    LoggerBase<Logger>.Trace("Initialized Knob {0}", k.Data.Configuration.ID);
                }
            }

            lock (m_InitObject)
            {
                // Indexing throws KeyNotFoundException for an ItemId not registered in Init, so
                // every responding item must have been added to m_ItemInitList first.
                if (m_ItemInitList[IdOfItem] == InitStatus.NOT_INITIALIZED)
                {
                    m_ItemInitList[IdOfItem] = InitStatus.INITIALIZED;
                }

                // Completion fires once the last NOT_INITIALIZED entry flips, whether that item
                // produced a knob, a monitor or only an error.
                if (!m_ItemInitList.ContainsValue(InitStatus.NOT_INITIALIZED))
                {
                    LoggerBase<Logger>.Trace("Initialization complete for all hardware knobs");
                    m_Complete = InitStatus.INITIALIZED;
                    if (OnInitialized != null)
                        OnInitialized(this);
                }
            }
        }

        private Knob InitializeKnob(ItemId itemId, IInitializedSetting initset)
        {
            VanillaKnob k = null;
            // Only ItemIds in hardwareKnobIDs can become vanilla knobs; others throw, which the
            // caller logs and turns into a null knob.
            if (hardwareKnobIDs.ContainsKey(itemId))
            {
                k = new VanillaKnob(
                        m_Configurator.GetConfiguration(hardwareKnobIDs[itemId]));

                if (k.Initialize(itemId, initset))
                {
                    LoggerBase<Logger>.Trace("Created vanilla knob {0} for ItemId {1}", k.Data.Configuration.ID, itemId);
                }
                else
                {
                    string msg = LogTools.Format("Failed to initialize knob for ItemId {0}", itemId);
                    LoggerBase<Logger>.TraceError(msg);
                    throw new ApplicationException(msg);
                }
            }
            else
            {
                string msg = LogTools.Format("No KnobID for ItemId {0}", itemId);
                LoggerBase<Logger>.TraceError(msg);
                throw new ApplicationException(msg);
            }

            return k;
        }

        private Knob InitializeDeferredKnob(ItemId itemId, IInitializedSettingDeferred initset)
        {
            Knob k = null;

            // Deferred settings are accepted only for the cooling device, the fan RPM and
            // duty-cycle ranges and the zone temperatures; anything else throws.
            if (ItemId.THERMAL_MODE == itemId || 
                (itemId >= ItemId.RESERVED_MONITOR_FAN_SPEED_START && itemId <= ItemId.RESERVED_MONITOR_FAN_SPEED_END) ||
                (itemId >= ItemId.RESERVED_ITEM_FANCONTROLLER_START && itemId <= ItemId.RESERVED_ITEM_FANCONTROLLER_OFFMODE_END) ||
                (itemId >= ItemId.RESERVED_ITEM_TEMP_START && itemId <= ItemId.RESERVED_ITEM_TEMP_END))
            {
                // Cooling knobs are deferred for more specific type
                k = CoolingKnobs.Create(itemId, initset);
                LoggerBase<Logger>.Trace("Created cooling knob {0} for ItemId {1}", k.Data.Configuration.ID, itemId);
            }
            else
            {
                // unknown deferred knob
                string msg = LogTools.Format("No deferred knob matches ItemId {0}", itemId);
                LoggerBase<Logger>.TraceError(msg);
                throw new ApplicationException(msg);
            }

            return k;
        }

        private void InitializeMonitor(ItemId itemId, CommonDefs.IMonitor initset)
        {
            // All VDCP monitors share the single m_VdcpMonitorImpl, so m_Monitors holds the same
            // instance under many IDs.
            lock (m_KnobLock)
            {
                var m = m_VdcpMonitorImpl.AddInitializedMonitor(itemId, initset);
                m_MonitorInfo.Add(itemId, m);
                // Add throws on a repeated monitor ID; the caller catches it and still marks the item
                // initialized.
                m_Monitors.Add(m.ID, m_VdcpMonitorImpl);
            }

            LoggerBase<Logger>.Trace("Created monitor for ItemId {0}", itemId);
        }

        private void InitializeCustomMonitors()
        {
            try
            {
                // only intialize custom monitors if user has turbo mode supported
                // - This conditional is here to prevent overriding the data files for
                //   client machines (e.g. Mobile)  - Bug#13579
                if (ProcessorDetails.ProcessorDetails.IsTurboModeSupported())
                {
                    m_CpuMonitorImpl.Initialize();
                    foreach (RemotingBoundary2.IMonitor monitor in m_CpuMonitorImpl.AvailableMonitors.Keys)
                    {
                        // Each monitor maps to the same m_CpuMonitorImpl instance, which Monitors
                        // later collapses with Distinct.
                        m_Monitors.Add(monitor.ID, m_CpuMonitorImpl);
                    }
                }
                else
                {
                    LoggerBase<Logger>.Trace("Turbo Mode not supported, so custom CPU monitors will be skipped");
                }
            }
            catch (Exception ex)
            {
                // Custom monitors are instantiated before any exception handling lower in the stack, so any exception
                //    can bring down PerfTune.Host
                LoggerBase<Logger>.TraceError("Exception occurred initializing custom monitors: " + ex.ToString());
            }            
        }
        #endregion

        #region INTERFACE_Plugin
        /// <summary>
        /// Gets the defined associations between ItemId and KnobID
        /// </summary>
        public IDictionary<KnobID, ItemId> ItemIdAssociations
        {
            // Built fresh on every call; the reversal assumes each KnobID appears once in
            // hardwareKnobIDs, otherwise ToDictionary throws.
            get { return hardwareKnobIDs.ToDictionary(u => u.Value, v => v.Key); }
        }

        /// <summary>
        /// Fetch a specific knob by name
        /// </summary>
        /// <param name="id">Name of the knob</param>
        /// <returns>The knob</returns>
        public Knob GetKnob(KnobID id)
        {
            // Guards with m_Lock, not m_KnobLock, so it is not serialized against knob additions
            // during initialization.
            lock (m_Lock)
            {
                Knob ret;
                if (m_Knobs.TryGetValue(id, out ret))
                    return ret;

                LoggerBase<Logger>.TraceError("Requested non-existant Knob (ID = {0})", id);
                // A missing ID throws rather than returning null.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets all knobs
        /// </summary>
        public IDictionary<KnobID, Knob> Knobs
        {
            // Returns the live dictionary, not a copy; callers see later additions and can modify
            // it.
            get { return m_Knobs; }
        }

        /// <summary>
        /// Gets a list of all monitors.
        /// Note: Distinct is applied to prevent duplicates -- bug#7348
        /// </summary>
        public IList<IMonitoringImpl> Monitors
        {
            // Distinct collapses the repeated shared implementation instances into one entry each.
            get { return m_Monitors.Values.Distinct().ToList(); }
        }

        /// <summary>
        /// returns dictionary of KnobIDs with corresponding error message for those that
        /// failed intialization
        /// </summary>
        public IDictionary<KnobID, string> InitErrors
        {
            get
            {
                // Holds only knobs created despite a non-None status; items that threw during
                // creation have no entry here.
                return m_initErrors;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the CPU monitor implementation is disposed; nothing else is released here.
        /// </summary>
        protected virtual void Dispose( bool explicitDisposing )
        {
            if (explicitDisposing)
            {
                // Cleanup implementation monitor(s) 
                if (m_CpuMonitorImpl != null)
                    m_CpuMonitorImpl.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion
    }
}
