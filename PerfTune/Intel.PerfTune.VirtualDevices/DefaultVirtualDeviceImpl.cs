/*
 * Gives each virtual device its default command handling. It finds an item's device data by trying
 * the override handlers registered for that item, caches that data, and maps each command type to
 * either an overriding handler or one of its own methods. The default methods turn init, read,
 * apply and commit into batches of hardware command messages, send them to the hardware processor
 * and block until every answer has arrived or ten seconds pass. Decoded read values and applied
 * values are stored back into the cached item data, so a later read of an item without read
 * commands returns the last known value. Answers go through the virtual device processor's
 * Respond, and exceptions propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Default behaviour of a virtual device: finds the device data of each of its items through
    /// its override handlers, and turns init, read, apply and commit commands into hardware
    /// command messages whose answers it decodes.
    /// </summary>
    internal abstract class DefaultVirtualDeviceImpl
    {
        #region Constants/Members
        // how long one batch of hardware commands may take
        private const int HardwareTimeout = 10000;

        /// <summary>
        /// The hardware processor receives the messages that item data builds. The virtual device
        /// processor is used to answer commands and to report unsupported items.
        /// </summary>
        protected HardwareCommandProcessor m_HwCommandProcessor;
        protected VirtualDeviceCommandProcessor m_VdCommandProcessor;
        protected DeviceDetection m_DeviceDetection;
        /// <summary>
        /// Handlers of this device's plain items, whose keys are what _DefaultInit registers; a
        /// derived-monitor device keeps its derived items in a separate table.
        /// </summary>
        protected IDictionary<ItemId, OverrideHandlers> m_Overrides = new Dictionary<ItemId, OverrideHandlers>();

        // the device data of each item found present
        protected IDictionary<ItemId, IItemData> m_Items = new Dictionary<ItemId, IItemData>();
        #endregion Constants/Members

        #region Constructors
        /// <summary>
        /// Device detection is taken from the virtual device processor, so that processor must
        /// already hold it when a device is built.
        /// </summary>
        protected DefaultVirtualDeviceImpl(HardwareCommandProcessor hwCommandProcessor, VirtualDeviceCommandProcessor vdCommandProcessor)
        {
            m_HwCommandProcessor = hwCommandProcessor;
            m_VdCommandProcessor = vdCommandProcessor;
            m_DeviceDetection = vdCommandProcessor.DeviceDetectionAccess;
        }
        #endregion Constructors

        /// <summary>
        /// Registers the derived items, once every device has registered its own items.
        /// </summary>
        public abstract void InitializeDerivedItems();

        /// <summary>
        /// Registers this device's items with the command processor.
        /// </summary>
        /// <param name="registerItems">false leaves the items to another device</param>
        /// <param name="primary">the items are tried on this device before any other that has them</param>
        /// <param name="derived">registers the derived items instead of the plain ones</param>
        protected void _DefaultInit(bool registerItems, bool primary, bool derived)
        {
            // Returning early registers nothing, so the command processor gets no routing entry
            // for these items from this device.
            if (!registerItems)
                return;
            // Every key of the chosen table is registered. With primary, this device goes ahead of
            // the devices already registered for the same item; otherwise it goes last.
            foreach (ItemId id in _OverrideTable(derived).Keys)
            {
                m_VdCommandProcessor.RegisterItem(id, this, primary);
            }
        }

        /// <summary>
        /// The base ignores derived and returns the plain table; the derived-monitor subclass
        /// returns its derived table when derived is true.
        /// </summary>
        protected virtual IDictionary<ItemId, OverrideHandlers> _OverrideTable(bool derived)
        {
            return m_Overrides;
        }

        /// <summary>
        /// The handlers of an item, derived ones included; null when this device has none.
        /// </summary>
        internal virtual OverrideHandlers GetOverrides(ItemId item)
        {
            OverrideHandlers handlers;
            // Only the plain table is searched here; the derived-monitor subclass searches its
            // derived table first and then falls back to this.
            return m_Overrides.TryGetValue(item, out handlers) ? handlers : null;
        }

        /// <summary>
        /// The device data of an item, looked up once; null when the board lacks it.
        /// </summary>
        internal IItemData GetItemData(ItemId item)
        {
            IItemData data;
            // The cache is checked under its lock, but the lookup below runs outside it, so two
            // threads can look up the same item at once; the indexer store then keeps whichever
            // finishes last instead of throwing on a duplicate key.
            lock (m_Items)
            {
                if (m_Items.TryGetValue(item, out data))
                    return data;
            }
            OverrideHandlers h = GetOverrides(item);
            if (h == null)
                return null;
            // Handler types are tried in a fixed order: float, int, bool, ushort, then thermal
            // control mode. The first that returns data wins, and a handler that is null, returns
            // null or throws passes to the next.
            data = _Lookup(h.GetItemDataFloat, item) ?? _Lookup(h.GetItemDataInt, item) ?? _Lookup(h.GetItemDataBool, item)
                ?? _Lookup(h.GetItemDataUShort, item) ?? _Lookup(h.GetItemDataTcm, item);
            // Only found data is cached, so an item the board lacks is looked up again on every
            // call, handler failures and their log entries included.
            if (data != null)
            {
                lock (m_Items)
                {
                    m_Items[item] = data;
                }
            }
            return data;
        }

        private static IItemData _Lookup<T>(GetItemDataHandler<T> handler, ItemId item)
        {
            if (handler == null)
                return null;
            try
            {
                IItemData<T> data;
                handler(item, out data);
                return data;
            }
            catch (Exception e)
            {
                // this handler does not know the item: the next one may
                ExceptionHandling.Log(EventLogEntryType.Information, string.Format("VDCP: {0} not served by {1}: {2}", item, handler.Method.Name, e.Message), null);
                return null;
            }
        }

        #region Command Processing
        /// <summary>
        /// Chooses the method that processes a command for one of this device's items.
        /// </summary>
        internal ProcessVirtualDeviceCommand GetProcessor(IVirtualDeviceCommandProcessing cmd)
        {
            // A device without handlers for the item gets an empty set, so every command type
            // falls back to this class's default method.
            OverrideHandlers h = GetOverrides(((IVirtualDeviceCommandMessage)cmd).IdOfItem) ?? new OverrideHandlers();
            switch (cmd.MessageCommandType)
            {
                // Init, commit and derived-value calculation ignore the handlers; the other types
                // take the override when one is set.
                case VirtualDeviceCommandType.INITIALIZE_ITEM:
                    return _ProcessInitItem;
                case VirtualDeviceCommandType.READ_ITEM:
                case VirtualDeviceCommandType.READ_COMMITTED_ITEM:
                    return h.ProcessRead ?? _ProcessReadItem;
                case VirtualDeviceCommandType.READ_DERIVED_DEPENDENCY:
                    // A read made to compute a derived value prefers its own override, then the
                    // ordinary read override, then the default read.
                    return h.ProcessReadDerivedDependency ?? h.ProcessRead ?? _ProcessReadItem;
                case VirtualDeviceCommandType.READ_ITEM_DEFAULT:
                    return h.ProcessReadDefault ?? _ProcessReadDefaultItem;
                case VirtualDeviceCommandType.READ_ITEM_VALUE_AT_BOOT:
                    return h.ProcessReadValueAtBoot ?? _ProcessReadValueAtBootItem;
                case VirtualDeviceCommandType.APPLY_ITEM:
                    return h.ProcessApply ?? _ProcessApplyItem;
                case VirtualDeviceCommandType.COMMIT_ITEM:
                    return _ProcessCommitItem;
                case VirtualDeviceCommandType.CALCULATE_DERIVED_VALUE:
                    return _ProcessCalculateDerivedValue;
                // An unknown type yields null, which the command processor turns into a
                // VirtualDeviceException.
                default:
                    return null;
            }
        }

        protected void _ProcessInitItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            ItemId item = ((IVirtualDeviceCommandMessage)cmdMsg).IdOfItem;
            IItemData data = GetItemData(item);
            // An item the board lacks is reported through the unsupported event, and the command
            // itself gets no response.
            if (data == null)
            {
                m_VdCommandProcessor.ReportItemNotSupported(item);
                return;
            }
            // Initialization messages are sent and answered before the first read. The response
            // value is the item data object, whose Value that read has just set.
            _RunHardwareCommands(data.GetInitializationMessage);
            _ReadValue(data);
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, data);
        }

        protected void _ProcessReadItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, ReadItem(((IVirtualDeviceCommandMessage)cmdMsg).IdOfItem));
        }

        protected void _ProcessReadDefaultItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            // Default and boot values come from the cached item data; no hardware command is sent.
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, _Data(cmdMsg).SystemDefaultValue);
        }

        protected void _ProcessReadValueAtBootItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, _Data(cmdMsg).ValueOnBoot);
        }

        protected void _ProcessApplyItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            VirtualDeviceApplyCommand apply = (VirtualDeviceApplyCommand)cmdMsg;
            ISettingItemData data = _Setting(cmdMsg);
            // The cached Value changes only after every apply message has been answered without
            // error, since _RunHardwareCommands throws otherwise; the response value is true.
            _RunHardwareCommands((r, c) => data.GetApplyMessage(apply.Value, r, c));
            ((IInitializedSetting)data).Value = (IComparable)apply.Value;
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, true);
        }

        protected void _ProcessCommitItem(IVirtualDeviceCommandProcessing cmdMsg)
        {
            // Commit sends the commit messages for the command's value but leaves the cached Value
            // unchanged.
            VirtualDeviceCommitCommand commit = (VirtualDeviceCommitCommand)cmdMsg;
            ISettingItemData data = _Setting(cmdMsg);
            _RunHardwareCommands((r, c) => data.GetCommitMessage(commit.Value, r, c));
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, true);
        }

        protected virtual void _ProcessCalculateDerivedValue(IVirtualDeviceCommandProcessing cmdMsg)
        {
            // Reached by any device that does not override it, since GetProcessor maps every
            // CALCULATE_DERIVED_VALUE command here.
            throw new VirtualDeviceException("This virtual device has no derived items: " + ((IVirtualDeviceCommandMessage)cmdMsg).IdOfItem);
        }

        /// <summary>
        /// Applies a setting in steps of at most stepInfo from its current value to the one asked
        /// for, so the hardware never jumps by more than one step; a setting with a table of values
        /// steps through the table's values in between.
        /// </summary>
        protected void _ProcessApplySteppedItem(IVirtualDeviceCommandProcessing cmdMsg, IComparable stepInfo)
        {
            VirtualDeviceApplyCommand apply = (VirtualDeviceApplyCommand)cmdMsg;
            ISettingItemData data = _Setting(cmdMsg);
            IInitializedDiscreteSetting table = data as IInitializedDiscreteSetting;
            // Target, step and current value are all handled as float, whatever the item's data
            // type, and the step's sign is dropped.
            float target = Convert.ToSingle(apply.Value);
            float step = Math.Abs(Convert.ToSingle(stepInfo));
            float last = Convert.ToSingle(((IInitializedSetting)data).Value);
            // Example without a table: value 100, target 350, step 100. The loop writes 200 and
            // then 300, and stops because 50 is within one step; then 350 is written.
            while (Math.Abs(target - last) > step)
            {
                int direction = Math.Sign(target - last);
                float from = last, next = last + direction * step;
                if (table != null)
                {
                    // Only table values strictly between the last written value and the target, on
                    // the side of the move, qualify. With none left, the loop ends and the target
                    // is written directly.
                    List<float> between = table.SupportedValues.Select(v => Convert.ToSingle(v)).Where(v => (v - from) * direction > 0 && (target - v) * direction > 0).ToList();
                    if (between.Count == 0)
                        break;
                    List<float> within = between.Where(v => Math.Abs(v - from) <= step).ToList();
                    // Of the candidates within one step, the one nearest the target is taken; if
                    // none is that close, the candidate nearest the last value is. Example: table
                    // 100, 150, 250, 400, value 100, target 400, step 100. The loop writes 150,
                    // then 250; nothing lies between 250 and 400, so 400 follows.
                    next = within.Count > 0 ? within.OrderBy(v => Math.Abs(target - v)).First() : between.OrderBy(v => Math.Abs(v - from)).First();
                }
                // Each intermediate value is converted back to the item's data type before its
                // apply messages are built, and it is not stored in the cached Value.
                _RunHardwareCommands((r, c) => data.GetApplyMessage(TypeHelperFunctions.ConvertNumericIComparable(data.DataType, next), r, c));
                last = next;
            }
            // The requested value is written last, and only it becomes the cached Value.
            _RunHardwareCommands((r, c) => data.GetApplyMessage(apply.Value, r, c));
            ((IInitializedSetting)data).Value = (IComparable)apply.Value;
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, true);
        }
        #endregion Command Processing

        #region Hardware Access
        /// <summary>
        /// Reads an item's value from the hardware (its last value when it has no read commands).
        /// </summary>
        internal IComparable ReadItem(ItemId item)
        {
            IItemData data = GetItemData(item);
            // An item without device data raises DeviceNotPresentException instead of returning
            // null.
            if (data == null)
                throw new DeviceNotPresentException("Item not present: " + item);
            return _ReadValue(data);
        }

        private IComparable _ReadValue(IItemData data)
        {
            object hwData = _RunHardwareCommands(data.GetReadMessage);
            // A null result means the item gave no read messages, so the stored Value is returned
            // unchanged. Otherwise the raw answer, one value or an array of them, is decoded and
            // stored first.
            if (hwData != null)
            {
                ((IInitializedSetting)data).Value = data.GetValueFromData(hwData);
            }
            return ((IInitializedSetting)data).Value;
        }

        private IItemData _Data(IVirtualDeviceCommandProcessing cmdMsg)
        {
            ItemId item = ((IVirtualDeviceCommandMessage)cmdMsg).IdOfItem;
            IItemData data = GetItemData(item);
            if (data == null)
                throw new DeviceNotPresentException("Item not present: " + item);
            return data;
        }

        private ISettingItemData _Setting(IVirtualDeviceCommandProcessing cmdMsg)
        {
            // Only items whose data is a setting accept apply and commit; any other item raises
            // VirtualDeviceException.
            ISettingItemData data = _Data(cmdMsg) as ISettingItemData;
            if (data == null)
                throw new VirtualDeviceException("Item is not a setting: " + ((IVirtualDeviceCommandMessage)cmdMsg).IdOfItem);
            return data;
        }

        /// <summary>
        /// Runs the hardware commands an item gives and waits for their answers: null for no
        /// command, the value for one, and the values in command order for several.
        /// </summary>
        private object _RunHardwareCommands(Func<HardwareCommandResponse, object, List<IHardwareCommandMessage>> getMessages)
        {
            HwCommandCompletionSet completion = new HwCommandCompletionSet { eventidValues = new List<HardwareEventIdAndValue>() };
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            List<IHardwareCommandMessage> messages = null;
            // The callback runs for each hardware answer. Under the completion lock it records the
            // first failure, stores the value in the answering message's entry, and releases the
            // wait when the counter reaches zero.
            HardwareCommandResponse response = (sender, status, value, errorInfo) =>
            {
                lock (completion)
                {
                    if (status != ErrorTypes.NoError && error == null)
                        error = errorInfo ?? new HardwareException("Hardware command failed: " + status);
                    foreach (HardwareEventIdAndValue entry in completion.eventidValues)
                    {
                        if (entry.localEvent.Equals(sender.Id))
                            entry.value = value;
                    }
                    if (--completion.eventCounter == 0)
                        done.Set();
                }
            };
            // The item data builds its messages around this callback, with this device as the
            // context argument.
            messages = getMessages(response, this);
            if (messages == null || messages.Count == 0)
                return null;
            // Counter and entries are set up before any message is sent, so no answer can arrive
            // for an entry or count that does not exist yet.
            lock (completion)
            {
                completion.eventCounter = messages.Count;
                foreach (IHardwareCommandMessage msg in messages)
                {
                    // Ids are generated here, replacing any id a message already carries, so each
                    // answer matches exactly one entry.
                    msg.Id = EventIdGenerator.GenerateEventId();
                    completion.eventidValues.Add(new HardwareEventIdAndValue { localEvent = msg.Id });
                }
            }
            foreach (IHardwareCommandMessage msg in messages)
            {
                m_HwCommandProcessor.SendMessage(msg);
            }
            // A batch not fully answered within HardwareTimeout, ten seconds, throws. An answer
            // that reported failure throws its recorded exception once all answers are in.
            if (!done.WaitOne(HardwareTimeout))
                throw new HardwareException("Hardware commands timed out");
            if (error != null)
                throw error;
            // Example: three messages return an object array of their three values in message
            // order, while a single message returns its value itself.
            if (messages.Count == 1)
                return completion.eventidValues[0].value;
            return completion.eventidValues.ConvertAll(e => e.value).ToArray();
        }
        #endregion Hardware Access
    }
}
