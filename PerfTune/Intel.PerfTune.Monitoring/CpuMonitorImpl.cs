/*
 * Exposes three processor readings (active core count, turbo boost frequency and throttle percent)
 * as monitors, each with hard-coded limits and thresholds. The constructor builds one MonitorData
 * descriptor per reading. Initialize then probes the hardware once per reading and keeps only the
 * readings that answered. AvailableMonitors and ReadMonitorValue read fresh values for those kept
 * readings. Hardware sampling is started and stopped by CheckRunning whenever the enabled or
 * suspended flag changes under one lock, and power events, suspend and resume notifications, and
 * Dispose drive those two flags.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Instrumentation;
using Intel.Utilities;
using LoggerCore = Intel.PerfTune.Instrumentation.Core.Logger;

namespace Intel.PerfTune.Monitoring
{
    /// <summary>
    /// The CpuMonitorImpl provides Cpu-specific monitors for the PerfTune System
    /// 
    /// This generic implementation of this class queries the ChipsetAccess.dll 
    /// about values like active core cout and turbo boost frequency, and offers
    /// that information to the PerfTune core to enable en/disable of certain tests
    /// based on monitor thresholds
    /// </summary>
    public class CpuMonitorImpl: IMonitoringImpl, IDisposable
    {
        /// <summary>
        /// Maps each supported descriptor to its latest reading; entries are added in Initialize
        /// and refreshed on every AvailableMonitors get.
        /// </summary>
        private readonly Dictionary<IMonitor, ValueID> availableMonitors;
        /// <summary>
        /// Hardware source for every reading; the Raw properties below query it on each access, so
        /// nothing is cached in this class.
        /// </summary>
        private readonly ChipsetAccessLib.CpuPerfMonitor perfMonitor;

        /// <summary>
        /// Default range and thresholds for one monitor, which InitMonitorData turns into a
        /// MonitorData.
        /// </summary>
        internal class MonitorInfo
        {
            public MonitorID ID { get; set; }
            public double Min { get; set; }
            public double LowWarn { get; set; }
            public double LowDanger { get; set; }
            public double Max { get; set; }
            public double HighWarn { get; set; }
            public double HighDanger { get; set; }
        }

        /// <summary>
        /// One descriptor per reading; Initialize sets it to null when the first read fails, and
        /// from then on null means the reading is unsupported.
        /// </summary>
        protected MonitorData ActiveCoreCountData { get; private set; }
        protected MonitorData TurboBoostFrequencyData { get; private set; }
        protected MonitorData ThrottlePercentData { get; private set; }

        private uint RawActiveCoreCount { get { return perfMonitor.ActiveCoreCount; } }
        private UInt64 RawTurboBoostFrequency { get { return perfMonitor.TurboBoostFrequency; } }
        private Single RawThrottlePercent { get { return perfMonitor.ThrottlePercent; } }

        /// <summary>
        /// Each access reads the hardware again and wraps the result, so two accesses can return
        /// different values.
        /// </summary>
        protected ValueID ActiveCoreCount { get { return new ValueID((decimal)RawActiveCoreCount); } }
        protected ValueID TurboBoostFrequency { get { return new ValueID((decimal)RawTurboBoostFrequency); } }
        /// <summary>
        /// The float is converted to decimal, which throws OverflowException for NaN, infinity or a
        /// magnitude beyond the decimal range.
        /// </summary>
        protected ValueID ThrottlePercent { get { return new ValueID((decimal)RawThrottlePercent); } }

        // Default monitor data (model after TPS data)
        private static double MAX_TURBO_BOOST_FREQ = 5662310400;
        private static double MAX_CORES = 32;
        /// <summary>
        /// Minimum of 1 core; the maximum and both high thresholds all equal MAX_CORES, so the high
        /// thresholds sit at the top of the range.
        /// </summary>
        private static readonly MonitorInfo ActiveCoreCountInfo = new MonitorInfo()
        {
            ID = new MonitorID("ACTIVE_CORE_COUNT_MONITOR"),
            Min = 1,
            LowWarn = 1,
            LowDanger = 1,
            Max = MAX_CORES,
            HighWarn = MAX_CORES,
            HighDanger = MAX_CORES // Could never exceed core count
        };

        /// <summary>
        /// The range starts at 0 with every low threshold at 0, and every high value equals
        /// MAX_TURBO_BOOST_FREQ.
        /// </summary>
        private static readonly MonitorInfo TurboBoostFrequencyInfo = new MonitorInfo()
        {
            ID = new MonitorID("TURBO_BOOST_FREQ_MONITOR"),
            Min = 0,
            LowWarn = 0,
            LowDanger = 0,
            Max = MAX_TURBO_BOOST_FREQ,
            HighWarn = MAX_TURBO_BOOST_FREQ,
            HighDanger = MAX_TURBO_BOOST_FREQ
        };

        /// <summary>
        /// The only reading with distinct high thresholds: within a 0 to 1 range, HighWarn 0.01
        /// becomes Normal_High and HighDanger 0.05 becomes Danger_High in InitMonitorData.
        /// </summary>
        private static readonly MonitorInfo ThrottlePercentInfo = new MonitorInfo()
        {
            ID = new MonitorID("CPU_THROTTLE_MONITOR"),
            Min = 0.0,
            LowWarn = 0.0,
            LowDanger = 0.0,
            Max = 1.0,
            HighWarn = 0.01,
            HighDanger = 0.05
        };

        /// <summary>
        /// Builds descriptors only; no reading is taken and sampling is not started until
        /// Initialize.
        /// </summary>
        public CpuMonitorImpl()
        {
            availableMonitors = new Dictionary<IMonitor, ValueID>();
            perfMonitor = new ChipsetAccessLib.CpuPerfMonitorClass();

            // An IMonitorConfigurator must be registered with IoC before construction, since
            // InitMonitorData queries it for each of the three readings.
            IMonitorConfigurator configurator = IoC.Resolve<IMonitorConfigurator>();
            ActiveCoreCountData = InitMonitorData(configurator, ActiveCoreCountInfo);
            TurboBoostFrequencyData = InitMonitorData(configurator, TurboBoostFrequencyInfo);
            ThrottlePercentData = InitMonitorData(configurator, ThrottlePercentInfo);
        }

        #region Monitor Enablement / Control

        /// <summary>
        /// Read by CheckRunning and written only through the properties below while holding
        /// theLock.
        /// </summary>
        private bool isEnabled;
        private bool isRunning;
        /// <summary>
        /// The setter re-evaluates CheckRunning inside the lock, so changing this value can start
        /// or stop hardware sampling.
        /// </summary>
        protected bool IsEnabled
        {
            get
            {
                bool isEnabled;
                lock (theLock)
                {
                    isEnabled = this.isEnabled;
                }
                return isEnabled;
            }
            set
            {
                lock (theLock)
                {
                    this.isEnabled = value;
                    CheckRunning();
                }
            }
        }

        /// <summary>
        /// Starts true so sampling stays off until Initialize or a resume notification clears it.
        /// </summary>
        private bool isSuspended = true;

        protected bool IsSuspended
        {
            get
            {
                bool isSuspended;
                lock (theLock)
                {
                    isSuspended = this.isSuspended;
                }
                return isSuspended;
            }
            set
            {
                lock (theLock)
                {
                    this.isSuspended = value;
                    CheckRunning();
                }
            }
        }

        /// <summary>
        /// Subscribes to power events, starts sampling, then probes each reading once. A reading
        /// whose probe throws is logged and its descriptor is nulled, so later reads report it as
        /// unsupported.
        /// </summary>
        public void Initialize()
        {
            IPowerManager powerManager = IoC.Resolve<IPowerManager>();
            powerManager.PowerEvent += OnPowerEvent;

            // Make sure we start enabled and not suspended
            IsSuspended = false;
            // With isSuspended already false, this setter's CheckRunning call is the one that
            // starts the monitor. The earlier IsSuspended setter saw isEnabled still false and did
            // nothing.
            IsEnabled = true;

            try
            {
                // Evaluating ActiveCoreCount here is the probe: it queries the hardware, and if
                // that throws, the descriptor never enters availableMonitors.
                availableMonitors.Add(ActiveCoreCountData, ActiveCoreCount);
            }
            catch (Exception e)
            {
                LoggerCore.TraceError("Exception while obtaining ActiveCoreCount: {0}", LogTools.ExceptionDump(e));
                // Null marks the reading as unsupported for AvailableMonitors and
                // ReadMonitorValue.
                ActiveCoreCountData = null;
            }

            try
            {
                availableMonitors.Add(TurboBoostFrequencyData, TurboBoostFrequency);
            }
            catch (Exception e)
            {
                LoggerCore.TraceError("Exception while obtaining TurboBoostFrequency: {0}", LogTools.ExceptionDump(e));
                TurboBoostFrequencyData = null;
            }

            try
            {
                availableMonitors.Add(ThrottlePercentData, ThrottlePercent);
            }
            catch (Exception e)
            {
                LoggerCore.TraceError("Exception while obtaining ThrottlePercent: {0}", LogTools.ExceptionDump(e));
                ThrottlePercentData = null;
            }
        }
        #endregion Monitor Enablement / Control



        /// <summary>
        /// Refreshes every supported reading from hardware on each get, then returns a read-only
        /// wrapper around availableMonitors.
        /// </summary>
        public System.Collections.Generic.IDictionary<IMonitor, ValueID> AvailableMonitors
        {
            get
            {
                // So, this is a bit funky, but bear with me.  We want to report a set of monitors, but we're
                // forced to use the type IMonitor as the key.  This makes things a bit awkward, because if we
                // update the value of the object we're returning, the key lookup isn't going to match the
                // updated object anymore, and we'll have to reinsert the values.  Hence this slight pain.
                if (ActiveCoreCountData != null)
                {
                    // The indexer replaces the value for an existing key instead of throwing as
                    // Add would.
                    availableMonitors[ActiveCoreCountData] = ActiveCoreCount;
                }
                if (TurboBoostFrequencyData != null) 
                {
                    availableMonitors[TurboBoostFrequencyData] = TurboBoostFrequency;
                } 
                if (ThrottlePercentData != null)
                {
                    availableMonitors[ThrottlePercentData] = ThrottlePercent;
                }
                return new ReadOnlyDictionary<IMonitor, ValueID>(availableMonitors);
            }
        }

        /// <summary>
        /// Only sets the suspended flag; CheckRunning then stops sampling if it was running.
        /// </summary>
        public void NotifyMonitorImplSuspend()
        {
            LoggerCore.Trace("CpuMonitorImpl received monitoring suspend notification.");
            this.IsSuspended = true;
        }

        /// <summary>
        /// Restarts sampling only if the monitor is also enabled, so sampling stays off after a
        /// thermal trip until a power event re-enables it.
        /// </summary>
        public void NotifyMonitorImplResume()
        {
            LoggerCore.Trace("CpuMonitorImpl received monitoring resume notification.");
            this.IsSuspended = false;
        }

        /// <summary>
        /// Answers synchronously: each requested ID is read fresh from hardware and passed to
        /// readCallback before the next ID is handled. It returns false at the first unknown or
        /// unsupported ID, after the callbacks for earlier IDs have already run. An empty list
        /// returns true without any callback.
        /// </summary>
        public bool ReadMonitorValue(IList<MonitorID> monitor, MonitoringImplReadResponse readCallback)
        {
            if (monitor == null)
            {
                throw new ArgumentNullException("monitors");
            }

            if (readCallback == null)
            {
                throw new ArgumentNullException("readCallback");
            }

            // Only three monitors exist, so a longer list is rejected up front. A list of up to
            // three may still repeat an ID, which is then read once per occurrence.
            if (monitor.Count > 3)
            {
                throw new System.ArgumentException("Monitor List contains invalid MonitorIDs", "monitor");
            }

            foreach (MonitorID monitorID in monitor)
            {
                if (monitorID == ActiveCoreCountInfo.ID)
                {
                    if (ActiveCoreCountData != null) 
                    {
                        readCallback(this, monitorID, this.ActiveCoreCount);
                    } 
                    else 
                    {
                        LoggerCore.TraceError("Tried to read ActiveCoreCount when it was already determined to not be supported!");
                        return false;
                    }
                }
                else if (monitorID == TurboBoostFrequencyInfo.ID) 
                {
                    if (TurboBoostFrequencyData != null) 
                    {
                        readCallback(this, monitorID, this.TurboBoostFrequency);
                    } 
                    else 
                    {
                        LoggerCore.TraceError("Tried to read TurboBoostFrequency when it was already determined to not be supported!");
                        return false;
                    } 
                }
                else if (monitorID == ThrottlePercentInfo.ID)
                {
                    if (ThrottlePercentData != null)
                    {
                        readCallback(this, monitorID, this.ThrottlePercent);
                    }
                    else
                    {
                        LoggerCore.TraceError("Tried to read ThrottlePercent when it was already determined to not be supported!");
                        return false;
                    }
                }
                else
                {   
                    LoggerCore.TraceWarn("CpuMonitor cannot handle request for MonitorID = {0}", monitorID);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only an explicit dispose does work: it detaches the power handler and clears IsEnabled,
        /// which stops sampling through CheckRunning. Passing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                IPowerManager powerManager = IoC.Resolve<IPowerManager>();
                if (powerManager != null)
                {
                    powerManager.PowerEvent -= OnPowerEvent;
                }
                IsEnabled = false;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Private Methods / Event Handling

        /// <summary>
        /// Guards isEnabled and isSuspended, and through their setters every StartMonitor and
        /// StopMonitor call.
        /// </summary>
        private object theLock = new object();

        /// <summary>
        /// Runs on the power manager's event once Initialize has subscribed. A thermal trip
        /// disables sampling, S3_Start or S5_Start re-enables it, and any other event is ignored.
        /// </summary>
        private void OnPowerEvent(object sender, PowerEventArgs e)
        {
            switch (e.Event)
            {
                case PowerManagementEvent.OS_Thermal_Trip:
                    IsEnabled = false;
                    break;
                case PowerManagementEvent.S5_Start:
                case PowerManagementEvent.S3_Start:
                    IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Must run with theLock held, as both setters ensure. Sampling runs only when the monitor
        /// is enabled and not suspended, and isRunning keeps StartMonitor or StopMonitor from being
        /// called twice in a row. Example: a thermal trip while running clears isEnabled and calls
        /// StopMonitor once. A later resume notification leaves sampling stopped, because isEnabled
        /// is still false.
        /// </summary>
        private void CheckRunning()
        {
            if (isEnabled && !isSuspended)
            {
                if (!isRunning)
                {
                    perfMonitor.StartMonitor(ChipsetAccessLib.CpuMonEnum.MONITOR_ALL);
                    isRunning = true;
                }
            }
            else
            {
                if (isRunning)
                {
                    perfMonitor.StopMonitor();
                    isRunning = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reuses a configured descriptor when one exists, keeping its ID and category, but always
        /// overwrites its Min, Max and thresholds with the hard-coded MonitorInfo values.
        /// </summary>
        private static MonitorData InitMonitorData(IMonitorConfigurator monitorConfigurator, MonitorInfo monitorInfo)
        {
            // Retrieve monitor metadata
            MonitorData monitor = monitorConfigurator.GetMonitorData(monitorInfo.ID);

            // If none exists, just use defaults instead
            if (monitor == null)
            {
                // Without configured metadata, a bare descriptor is built in the Processor
                // category.
                monitor = new MonitorData();
                monitor.ID = monitorInfo.ID;
                monitor.Category = new Category("Processor");
            }

            // Initialize Min/Max to default values
            monitor.Min = new Value(new ValueID(monitorInfo.Min));
            // Both bounds are set even on a configured descriptor, replacing whatever it held.
            monitor.Max = new Value(new ValueID(monitorInfo.Max));

            Dictionary<EnThreshold, IValue> thresholds = new Dictionary<EnThreshold, IValue>();
            // LowWarn maps to Normal_Low and HighWarn to Normal_High, while the danger values map
            // to the Danger keys.
            thresholds.Add(EnThreshold.Danger_Low,  new Value(new ValueID(monitorInfo.LowDanger)));
            thresholds.Add(EnThreshold.Normal_Low,  new Value(new ValueID(monitorInfo.LowWarn)));
            thresholds.Add(EnThreshold.Danger_High, new Value(new ValueID(monitorInfo.HighDanger)));
            thresholds.Add(EnThreshold.Normal_High, new Value(new ValueID(monitorInfo.HighWarn)));

            // The thresholds are replaced as a whole by a new read-only dictionary.
            monitor.Thresholds = new ReadOnlyDictionary<EnThreshold, IValue>(thresholds);

            return monitor;
        }
    }
}
