/*
 * Routes virtual device commands to the device that owns each item and runs them one at a time on
 * a single background thread. That thread serves the lowest MessagePriority value first, first in
 * first out within a priority. Construction builds the four devices, lets each set up its derived
 * items, and then starts the worker even if that failed; in that case every SendMessage returns
 * false. An item's owner is the first device registered for it whose data lookup succeeds, found
 * on first use and then cached. Errors recorded per event through the ErrorInfo methods are merged
 * into the command's answer by Respond.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Config;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Routes virtual device commands by ItemId to the virtual device (BIOS, clock, thermal,
    /// voltage) that owns the item, running them on its own thread in priority order, and answers
    /// each through the command's response delegate.
    /// </summary>
    public class VirtualDeviceCommandProcessor : IVirtualDeviceCommandProcessor
    {
        #region Members
        private readonly HardwareCommandProcessor m_HwCommandProcessor;
        private readonly DeviceDetection m_DeviceDetection;
        /// <summary>
        /// Every device built by the constructor, in construction order; GetItemsDerivedFrom walks
        /// this list.
        /// </summary>
        private readonly List<DefaultVirtualDeviceImpl> m_Devices = new List<DefaultVirtualDeviceImpl>();

        // item -> the devices registered for it, the one to try first at the front
        private readonly Dictionary<ItemId, List<DefaultVirtualDeviceImpl>> m_ItemTable = new Dictionary<ItemId, List<DefaultVirtualDeviceImpl>>();
        // item -> the device whose data for it was found
        private readonly Dictionary<ItemId, DefaultVirtualDeviceImpl> m_ItemOwners = new Dictionary<ItemId, DefaultVirtualDeviceImpl>();

        /// <summary>
        /// One first-in-first-out queue per priority, created on first use. It is guarded by
        /// m_Lock, which also wakes the worker.
        /// </summary>
        private readonly SortedDictionary<MessagePriority, Queue<IVirtualDeviceCommandProcessing>> m_Queues = new SortedDictionary<MessagePriority, Queue<IVirtualDeviceCommandProcessing>>();
        /// <summary>
        /// Per event, the status flags combined with OR and the exceptions recorded while its
        /// command ran. It is guarded by locking the dictionary itself and consumed by Respond.
        /// </summary>
        private readonly Dictionary<EventId, KeyValuePair<ErrorTypes, List<Exception>>> m_ErrorInfo = new Dictionary<EventId, KeyValuePair<ErrorTypes, List<Exception>>>();
        private readonly object m_Lock = new object();
        private readonly Thread m_Thread;
        private bool m_Shutdown;
        /// <summary>
        /// Set when building the devices failed, after which SendMessage refuses every command.
        /// </summary>
        private bool m_FatalError;
        #endregion Members

        public event VirtualDeviceUnsupportedResponse OnItemNotSupported;

        #region Constructors
        /// <summary>
        /// Detects the board's devices from the configuration and starts processing.
        /// </summary>
        public VirtualDeviceCommandProcessor(PerfTuneConfig config)
            : this(new DeviceDetection(config), new HardwareCommandProcessor())
        {
        }

        public VirtualDeviceCommandProcessor(DeviceDetection deviceDetection, HardwareCommandProcessor hwCommandProcessor)
        {
            m_DeviceDetection = deviceDetection;
            m_HwCommandProcessor = hwCommandProcessor;
            try
            {
                // All devices are built before any derived items are set up, so a derived item may
                // depend on an item of any device.
                m_Devices.Add(new VirtualBiosDevice(hwCommandProcessor, this));
                m_Devices.Add(new VirtualClockDevice(hwCommandProcessor, this));
                m_Devices.Add(new VirtualThermalDevice(hwCommandProcessor, this));
                m_Devices.Add(new VirtualVoltageDevice(hwCommandProcessor, this));
                foreach (DefaultVirtualDeviceImpl device in m_Devices)
                {
                    device.InitializeDerivedItems();
                }
            }
            catch (Exception e)
            {
                ExceptionHandling.Log(EventLogEntryType.Error, "VDCP: virtual devices failed to start", e);
                // The failure is logged instead of thrown, so the processor still exists and its
                // worker still starts.
                m_FatalError = true;
            }
            // A background thread does not keep the process alive; Shutdown stops it explicitly.
            m_Thread = new Thread(_Run) { IsBackground = true, Name = "VDCP" };
            m_Thread.Start();
        }
        #endregion Constructors

        #region IVirtualDeviceCommandProcessor
        public DeviceDetection DeviceDetectionAccess
        {
            get { return m_DeviceDetection; }
        }

        public bool FatalError
        {
            get { return m_FatalError; }
        }

        /// <summary>
        /// True when a device offers the item and the board has it.
        /// </summary>
        public bool CheckDevicePresence(ItemId itemId)
        {
            // Finding the owner also caches it together with the item's device data.
            return _Owner(itemId) != null;
        }

        public void AddErrorInfo(EventId eventId)
        {
            lock (m_ErrorInfo)
            {
                // Starts or resets the event's entry with no status and no exceptions.
                m_ErrorInfo[eventId] = new KeyValuePair<ErrorTypes, List<Exception>>(ErrorTypes.NoError, new List<Exception>());
            }
        }

        public void UpdateErrorInfo(EventId eventId, ErrorTypes status, Exception error)
        {
            lock (m_ErrorInfo)
            {
                KeyValuePair<ErrorTypes, List<Exception>> info;
                List<Exception> errors = m_ErrorInfo.TryGetValue(eventId, out info) ? info.Value : new List<Exception>();
                if (error != null)
                    errors.Add(error);
                // A missing entry is created, starting from ErrorTypes' default value. Statuses
                // combine with bitwise OR, so a recorded failure stays even if a later update
                // reports NoError.
                m_ErrorInfo[eventId] = new KeyValuePair<ErrorTypes, List<Exception>>(info.Key | status, errors);
            }
        }

        public void RemoveErrorInfo(EventId eventId)
        {
            lock (m_ErrorInfo)
            {
                m_ErrorInfo.Remove(eventId);
            }
        }

        /// <summary>
        /// Queues a command; false when no device offers its item or the processor has stopped.
        /// </summary>
        public bool SendMessage(IVirtualDeviceCommandMessage message)
        {
            IVirtualDeviceCommandProcessing cmd = message as IVirtualDeviceCommandProcessing;
            if (cmd == null || m_FatalError)
                return false;
            lock (m_Lock)
            {
                // A command is refused when it cannot be processed, startup failed, Shutdown ran,
                // or no device registered its item. Whether the board has the item is checked only
                // when the command runs.
                if (m_Shutdown || !m_ItemTable.ContainsKey(message.IdOfItem))
                    return false;
                Queue<IVirtualDeviceCommandProcessing> queue;
                if (!m_Queues.TryGetValue(cmd.PriorityLevel, out queue))
                {
                    queue = new Queue<IVirtualDeviceCommandProcessing>();
                    m_Queues.Add(cmd.PriorityLevel, queue);
                }
                queue.Enqueue(cmd);
                // Pulse wakes the worker if it is waiting for a command.
                Monitor.Pulse(m_Lock);
            }
            return true;
        }

        public List<ItemId> GetDerivedItemDependencies(ItemId itemId)
        {
            // Only an owner that supports derived items can report dependencies; every other item
            // gives an empty list.
            DefaultDerivedMonitorDeviceImplementation device = _Owner(itemId) as DefaultDerivedMonitorDeviceImplementation;
            return device != null ? device.GetDependencies(itemId) : new List<ItemId>();
        }

        public List<ItemId> GetItemsDerivedFrom(ItemId itemId)
        {
            List<ItemId> derived = new List<ItemId>();
            foreach (DefaultDerivedMonitorDeviceImplementation device in m_Devices.OfType<DefaultDerivedMonitorDeviceImplementation>())
            {
                // Every registered item is checked against every derived-capable device, whether
                // or not that device owns it. Only direct dependants are returned, not items
                // derived from those.
                foreach (ItemId item in m_ItemTable.Keys.ToList())
                {
                    if (device.GetDependencies(item).Contains(itemId))
                        derived.Add(item);
                }
            }
            return derived;
        }

        public void Shutdown()
        {
            lock (m_Lock)
            {
                // The worker stops after its current command, and commands still queued are
                // dropped without an answer. The hardware processor is shut down only after the
                // worker has exited.
                m_Shutdown = true;
                Monitor.PulseAll(m_Lock);
            }
            m_Thread.Join();
            m_HwCommandProcessor.Shutdown();
        }
        #endregion IVirtualDeviceCommandProcessor

        #region Internal Methods (used by the virtual devices)
        internal void RegisterItem(ItemId item, DefaultVirtualDeviceImpl device, bool primary)
        {
            List<DefaultVirtualDeviceImpl> devices;
            if (!m_ItemTable.TryGetValue(item, out devices))
            {
                devices = new List<DefaultVirtualDeviceImpl>();
                m_ItemTable.Add(item, devices);
            }
            // Example: device A registers an item, then device B registers it as primary, giving
            // B, A, so B is tried first. Registering a device that is already listed changes
            // nothing, even with primary.
            if (!devices.Contains(device))
                devices.Insert(primary ? 0 : devices.Count, device);
        }

        internal IItemData GetItemData(ItemId item)
        {
            DefaultVirtualDeviceImpl device = _Owner(item);
            // Throws when no registered device has data for the item.
            if (device == null)
                throw new DeviceNotPresentException("Item not present: " + item);
            return device.GetItemData(item);
        }

        /// <summary>
        /// Reads an item on the calling thread, derived items included.
        /// </summary>
        internal IComparable ReadItem(ItemId item)
        {
            DefaultVirtualDeviceImpl device = _Owner(item);
            if (device == null)
                throw new DeviceNotPresentException("Item not present: " + item);
            // An item with no dependencies is read straight from its owner. A derived item runs
            // its read processor synchronously on this thread with a temporary command, whose
            // response lambda captures the value.
            if (GetDerivedItemDependencies(item).Count == 0)
                return device.ReadItem(item);
            IComparable value = null;
            VirtualDeviceReadCommand read = new VirtualDeviceReadCommand(item, (s, e, i, status, v, errors) => value = (IComparable)v);
            device.GetProcessor(read)(read);
            // value stays null if the processor returns without answering, and the processor's
            // exceptions reach the caller.
            return value;
        }

        internal void ReportItemNotSupported(ItemId item)
        {
            // The event is copied first, so a handler removed between the check and the call
            // cannot leave a null delegate.
            VirtualDeviceUnsupportedResponse handler = OnItemNotSupported;
            if (handler != null)
                handler(item);
        }

        /// <summary>
        /// Answers a command, with the errors recorded for its event.
        /// </summary>
        internal void Respond(IVirtualDeviceCommandProcessing cmd, ErrorTypes status, object value)
        {
            IVirtualDeviceCommandMessage msg = (IVirtualDeviceCommandMessage)cmd;
            List<Exception> errors = new List<Exception>();
            lock (m_ErrorInfo)
            {
                KeyValuePair<ErrorTypes, List<Exception>> info;
                if (m_ErrorInfo.TryGetValue(msg.IdOfEvent, out info))
                {
                    // The recorded status is combined with the given one by OR, and the recorded
                    // exceptions are passed on. The entry is removed, so each event's errors are
                    // delivered once.
                    status |= info.Key;
                    errors = info.Value;
                    m_ErrorInfo.Remove(msg.IdOfEvent);
                }
            }
            // Without a handler, the recorded errors are still consumed and nothing is sent.
            if (msg.ResponseHandler == null)
                return;
            // Catching here keeps the worker thread alive and stops _Process's catch block from
            // answering the same command a second time.
            try
            {
                msg.ResponseHandler(msg, msg.IdOfEvent, msg.IdOfItem, status, value, errors);
            }
            catch (Exception e)
            {
                // the sender's failure is its own: the command has been answered
                ExceptionHandling.Log(EventLogEntryType.Error, "VDCP: the response handler of " + msg.IdOfItem + " threw", e);
            }
        }
        #endregion Internal Methods

        #region Private Methods
        /// <summary>
        /// The device whose data for the item was found, trying the registered ones in order.
        /// </summary>
        private DefaultVirtualDeviceImpl _Owner(ItemId item)
        {
            // The lock makes concurrent first lookups agree on one owner. Devices are tried in
            // registration order, and each failed try runs that device's full data lookup.
            lock (m_ItemOwners)
            {
                DefaultVirtualDeviceImpl owner;
                if (m_ItemOwners.TryGetValue(item, out owner))
                    return owner;
                List<DefaultVirtualDeviceImpl> devices;
                if (!m_ItemTable.TryGetValue(item, out devices))
                    return null;
                owner = devices.FirstOrDefault(d => d.GetItemData(item) != null);
                // A missing owner is not cached, so an absent item is searched for again on every
                // call.
                if (owner != null)
                    m_ItemOwners.Add(item, owner);
                return owner;
            }
        }

        private void _Run()
        {
            while (true)
            {
                IVirtualDeviceCommandProcessing cmd = null;
                lock (m_Lock)
                {
                    // Wait releases m_Lock until SendMessage or Shutdown pulses. On shutdown the
                    // loop exits even if commands are still queued.
                    while (!m_Shutdown && (cmd = _Dequeue()) == null)
                        Monitor.Wait(m_Lock);
                    if (m_Shutdown)
                        return;
                }
                // Processing runs outside the lock, so senders can keep queuing while a command
                // runs.
                _Process(cmd);
            }
        }

        private IVirtualDeviceCommandProcessing _Dequeue()
        {
            // SortedDictionary enumerates its keys in ascending order, so the lowest
            // MessagePriority value with a waiting command is served first; this runs only under
            // m_Lock.
            foreach (Queue<IVirtualDeviceCommandProcessing> queue in m_Queues.Values)
            {
                if (queue.Count > 0)
                    return queue.Dequeue();
            }
            return null;
        }

        private void _Process(IVirtualDeviceCommandProcessing cmd)
        {
            ItemId item = ((IVirtualDeviceCommandMessage)cmd).IdOfItem;
            try
            {
                DefaultVirtualDeviceImpl device = _Owner(item);
                // Init of an item with no owner raises the unsupported event without an answer;
                // any other command is answered with HardwareDeviceNotReady and a null value.
                if (device == null)
                {
                    // no device has data for it: the board lacks the item
                    if (cmd.MessageCommandType == VirtualDeviceCommandType.INITIALIZE_ITEM)
                        ReportItemNotSupported(item);
                    else
                        Respond(cmd, ErrorTypes.HardwareDeviceNotReady, null);
                    return;
                }
                // The chosen processor is stored on the command before it runs.
                cmd.ProcessCommand = device.GetProcessor(cmd);
                if (cmd.ProcessCommand == null)
                    throw new VirtualDeviceException("Unknown command " + cmd.MessageCommandType + " for " + item);
                cmd.ProcessCommand(cmd);
            }
            catch (Exception e)
            {
                ExceptionHandling.Log(EventLogEntryType.Error, "VDCP: " + cmd.MessageCommandType + " of " + item + " failed", e);
                // Any failure, an unknown command type included, is logged and recorded against
                // the event. Respond then attaches the exception and the GeneralHardwareError flag
                // and answers with a null value.
                UpdateErrorInfo(cmd.IdOfEvent, ErrorTypes.GeneralHardwareError, e);
                Respond(cmd, ErrorTypes.GeneralHardwareError, null);
            }
        }
        #endregion Private Methods
    }
}
