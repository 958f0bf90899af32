using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.VirtualDevices;
using Intel.Utilities;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.ServerUtilities;
using IMonitor = Intel.PerfTune.RemotingBoundary2.IMonitor;
using LoggerCore = Intel.PerfTune.Instrumentation.Core.Logger;

namespace Intel.PerfTune.Monitoring
{
    /// <summary>
    /// Monitoring Implementation which uses the PerfTune Virtual Device Command Processor
    /// </summary>
    public sealed class VdcpMonitorImpl : IMonitoringImpl
    {
        /// <summary>
        /// Resolved once in the constructor; every read command and error-info registration goes
        /// through this processor.
        /// </summary>
        private IVirtualDeviceCommandProcessor virtualDevCommandProc;
        private IMonitorConfigurator monitorConfigurator;

        /// <summary>
        /// Guards all four dictionaries below; the read callback runs on the command processor's
        /// thread while requests arrive on caller threads.
        /// </summary>
        private object accessLock = new object();

        // MonitorID to monitor data mapping, used to find the item to read for a requested monitor
        private readonly Dictionary<MonitorID, MonitorInfo> monitorIdMapping = new Dictionary<MonitorID, MonitorInfo>();
        // ItemID to monitor data mapping, used since a monitor request returns the TestItemId instead of MonitorID
        private readonly Dictionary<ItemId, MonitorInfo> monitorItemIdMapping = new Dictionary<ItemId,MonitorInfo>();
        // Availible monitors contain mapping from IMonitor to actual ValueId object reference for changing current value
        private readonly Dictionary<IMonitor, ValueID> availableMonitors = new Dictionary<IMonitor, ValueID>();
        // Read response event queue, events are re-added each time they are invoked by the virtual device command processor callback handler
        private readonly Dictionary<ItemId, HashSet<MonitoringImplReadResponse>> readResponseEvents = new Dictionary<ItemId,HashSet<MonitoringImplReadResponse>>();

        public VdcpMonitorImpl()
        {
            virtualDevCommandProc = IoC.Resolve<IVirtualDeviceCommandProcessor>();
            monitorConfigurator = IoC.Resolve<IMonitorConfigurator>();
        }

        /// <summary>
        /// Builds the descriptor for one item. Returns null on any failure, including a setting
        /// that is not an IInitializedContinuousSetting, since the casts below throw and are caught
        /// here.
        /// </summary>
        private IMonitor GenerateMonitorDescriptor(ItemId idOfItem, CommonDefs.IMonitor setting)
        {
            MonitorData monitorDescriptor;
            try
            {
                Dictionary<EnThreshold, IValue> thresholds = new Dictionary<EnThreshold, IValue>();
                MonitorID id = null;
                ItemId itemID = idOfItem;

                // Memory-controller items are published under a chipset-specific name, so
                // "MCHReadBandwidth" becomes "IOHReadBandwidth" or "PCHReadBandwidth" before the
                // configurator lookup.
                switch (itemID)
                {
                    case ItemId.MCHMonitoring:
                    case ItemId.MCHReadBandwidth:
                    case ItemId.MCHWriteBandwidth:
                        IPlatformDetails pd = IoC.Resolve<IPlatformDetails>();
                        switch (pd.Chipset)
                        {
                            case ChipsetType.TYLERSBURG:
                                id = new MonitorID(ItemIdUtil.GetNonReservedName(idOfItem).Replace("MCH","IOH"));
                                break;
                            case ChipsetType.IBEX_PEAK:
                                id = new MonitorID(ItemIdUtil.GetNonReservedName(idOfItem).Replace("MCH","PCH"));
                                break;
                            default:
                                LoggerCore.TraceWarn("Unable to map ItemId {0} to IOH or PCH for chipset {1}", idOfItem, pd.Chipset);
                                // fall back to the unmapped name
                                id = new MonitorID(ItemIdUtil.GetNonReservedName(idOfItem));
                                break;
                        }
                        break;
                    default:
                        id = new MonitorID(ItemIdUtil.GetNonReservedName(idOfItem));
                        break;
                }

                // The configured descriptor is taken as is, but its Min, Max and Thresholds are
                // overwritten below with the setting's values, so the setting wins over configured
                // limits.
                monitorDescriptor = monitorConfigurator.GetMonitorData(id);     // Retrieve monitor metadata

                // Without configured metadata the monitor still gets an ID and category so it can
                // be keyed and published.
                if (monitorDescriptor == null)
                {
                    LoggerCore.TraceWarn("VdcpMonitorImpl: Could not retrieve pre-defined monitor descriptor for monitor {0}. Monitor will not have metadata.", id);
                    monitorDescriptor = new MonitorData();
                    monitorDescriptor.ID = id;
                    monitorDescriptor.Category = new Category("HardwareMonitoring");
                }

                monitorDescriptor.Min = new Value(new ValueID(((IInitializedContinuousSetting)setting).Minimum));
                monitorDescriptor.Max = new Value(new ValueID(((IInitializedContinuousSetting)setting).Maximum));

                // Danger bounds come from the warning thresholds and Normal bounds from NormalMin
                // and NormalMax; all four keys must be distinct or Add throws.
                thresholds.Add(EnThreshold.Danger_Low, new Value(new ValueID(setting.LowWarningThreshold)));
                thresholds.Add(EnThreshold.Normal_Low, new Value(new ValueID(setting.NormalMin)));
                thresholds.Add(EnThreshold.Normal_High, new Value(new ValueID(setting.NormalMax)));
                thresholds.Add(EnThreshold.Danger_High, new Value(new ValueID(setting.HighWarningThreshold)));

                monitorDescriptor.Thresholds = new ReadOnlyDictionary<EnThreshold, IValue>(thresholds);
            }
            catch (Exception e)
            {
                LoggerCore.TraceError("VdcpMonitorImpl: Error generating monitor descriptor. {0}", e.ToString());
                monitorDescriptor = null;
            }

            return monitorDescriptor;
        }

        /// <summary>
        /// Returns the current value of the setting as a ValueID
        /// </summary>
        /// <param name="setting">The setting from which to determine the value</param>
        /// <returns>Setting value as ValueID</returns>
        private static ValueID GetSettingValue(CommonDefs.IMonitor setting)
        {
            // Settings that are not initialized yield a null current value rather than an
            // exception.
            IInitializedSetting initSetting = setting as IInitializedSetting;
            ValueID val = null;
            if (initSetting != null)
            {
                val = new ValueID(initSetting.Value);
            }
            return val;
        }

        /// <summary>
        /// Registers one item. The same item or monitor ID added twice makes Dictionary.Add throw
        /// inside the lock, possibly after some maps were already filled. A null descriptor from
        /// GenerateMonitorDescriptor also throws here.
        /// </summary>
        public IMonitor AddInitializedMonitor(ItemId monitorItemId, CommonDefs.IMonitor setting)
        {
            MonitorInfo monitorInfo = new MonitorInfo();
            lock (accessLock)
            {
                monitorInfo.MonitorDescriptor = GenerateMonitorDescriptor(monitorItemId, setting); // Generates monitor desc from (hard-coded) settings
                monitorInfo.MonitorItemID = monitorItemId;
                monitorInfo.CurrentValue = GetSettingValue(setting);

                // Update internal mappings
                monitorIdMapping.Add(monitorInfo.MonitorDescriptor.ID, monitorInfo);
                monitorItemIdMapping.Add(monitorItemId, monitorInfo);
                readResponseEvents.Add(monitorItemId, new HashSet<MonitoringImplReadResponse>());

                // The descriptor object itself is the key, so callers must look it up with the
                // exact reference returned from this method.
                availableMonitors.Add(monitorInfo.MonitorDescriptor, monitorInfo.CurrentValue); // Availble monitors will have the same monitor descriptor references
            }

            return monitorInfo.MonitorDescriptor;
        }

        /// <summary>
        /// Callback for when a read from a virtual device completes
        /// </summary>
        private void VdcpReadResponse(IVirtualDeviceCommandMessage sender, EventId idOfEvent, ItemId idOfItem, ErrorTypes status, object returnValue, List<Exception> ErrorInfo)
        {
            // Any non-zero status drops the value, and callers waiting on this item are left
            // queued until a later successful read clears them.
            if (status != 0)
            {
                // Simply log errors.
                LoggerCore.TraceError("VdcpMonitorImpl: Error encountered reading monitoring item. ItemID: {0}; Status: {1}.", idOfItem, status);
                return;
            }

            try
            {
                // A return value that is not IComparable throws here and is only logged.
                ValueID value = new ValueID((IComparable)returnValue);

                IList<MonitoringImplReadResponse> events;
                MonitorID monitorID;

                lock (accessLock)
                {
                    // Throws KeyNotFoundException for an item never added through
                    // AddInitializedMonitor; the catch below logs it.
                    monitorID = monitorItemIdMapping[idOfItem].MonitorDescriptor.ID;

                    // Clone readCompleteEvents, remove this response and all others awaiting response for this item
                    events = readResponseEvents[idOfItem].ToList();
                    // One device response answers every caller queued for the item. A callback
                    // added after this Clear waits for the next response.
                    readResponseEvents[idOfItem].Clear();
                }

                // Callback outside of the lock, need to release lock before callback
                foreach (MonitoringImplReadResponse readComplete in events)
                {
                    // Callbacks run outside the lock so one that calls back into ReadMonitorValue
                    // cannot deadlock on accessLock.
                    readComplete(this, monitorID, value);
                }
            }
            catch (Exception e)
            {
                LoggerCore.TraceError("VdcpMonitorImpl: Unhandled error in handling read response. {0}", e.ToString());
            }
        }

        void IMonitoringImpl.NotifyMonitorImplResume()
        {
            // ignored
        }

        void IMonitoringImpl.NotifyMonitorImplSuspend()
        {
            // ignored
        }

        /// <summary>
        /// Returns false if any ID is unknown or any send fails, but reads for the known IDs are
        /// still issued.
        /// </summary>
        bool IMonitoringImpl.ReadMonitorValue(IList<MonitorID> monitors, MonitoringImplReadResponse callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (monitors == null)
            {
                throw new ArgumentNullException("monitors");
            }
            // Unlike CpuMonitorImpl, an empty list is rejected here.
            if (monitors.Count == 0)
            {
                throw new ArgumentException("Monitors list should not be empty.", "monitors");
            }

            bool ret = true;
            lock (accessLock)
            {
                try
                {
                    // Initiate a read for each monitor ID
                    List<VirtualDeviceReadCommand> readCommands = new List<VirtualDeviceReadCommand>();
                    foreach (MonitorID monitor in monitors)
                    {
                        MonitorInfo monitorInfo;
                        if (monitorIdMapping.TryGetValue(monitor, out monitorInfo))
                        {
                            ItemId monitorItemID = monitorInfo.MonitorItemID;
                            readCommands.Add(new VirtualDeviceReadCommand(monitorItemID, this.VdcpReadResponse));
                        }
                        else
                        {
                            LoggerCore.TraceError("VdcpMonitorImpl: Could not perform read for monitoring item {0}; not handled by this implementation.", monitor);
                            ret = false;
                        }
                    }

                    // Queue up read commands
                    foreach (VirtualDeviceReadCommand readCommand in readCommands)
                    {
                        // Error info is registered before sending so a failure in the command is
                        // recorded against this event.
                        virtualDevCommandProc.AddErrorInfo(readCommand.IdOfEvent);

                        // Add the read response
                        readResponseEvents[readCommand.IdOfItem].Add(callback);

                        // Send the read command
                        if (!virtualDevCommandProc.SendMessage(readCommand))
                        {
                            // Throwing stops the loop, so later commands are never sent, while
                            // callbacks already queued stay registered; the catch turns this into
                            // false.
                            throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "VdcpMonitorImpl: Failed to send virtual device read command for item {0}.", readCommand.IdOfItem));
                        }
                    }
                }
                catch (Exception e)
                {
                    LoggerCore.TraceError("VdcpMonitorImpl: Unhandled error during read initialization. {0}", e.ToString());
                    ret = false;
                }
            }

            return ret;
        }

        IDictionary<IMonitor, ValueID> IMonitoringImpl.AvailableMonitors
        {
            // This returns a copy taken under the lock, and its values are the
            // setting snapshots taken when each monitor was added.
            get { lock (accessLock) { return new Dictionary<IMonitor, ValueID>(availableMonitors); } }
        }

        /// <summary>
        /// Mapping of metadata to monitor ID
        /// </summary>
        private sealed class MonitorInfo
        {
            public IMonitor MonitorDescriptor { get; set; }
            public ItemId MonitorItemID { get; set; }
            /// <summary>
            /// Points at the setting's value rather than an index into the settings list.
            /// </summary>
            public ValueID CurrentValue { get; set; } // Perf tune settings, position in list may change, so the ValueID is used only to keep a 
                                                      // pointer to the setting value
        }
    }
}
