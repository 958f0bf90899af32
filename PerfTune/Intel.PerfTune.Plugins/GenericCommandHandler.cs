/*
 * Maps device items to parameter readers and initialized settings, and drives the start-up of
 * those items through a virtual-device command processor. m_ItemInitList must hold the items to
 * start before _CommonInitHandler runs. That method sends one init command per item, marks items
 * whose send fails as NOT_SUPPORTED, then polls until m_Complete leaves NOT_INITIALIZED or the
 * processor reports a fatal error. Replies arrive through the subclass's _InitializationResponse
 * and through _UnsupportedItemResponse, which update item status under m_InitObject. Mappings are
 * stored both in per-instance maps guarded by m_Lock and in process-wide static maps guarded by
 * TheLock.
 */
using System;
using System.Collections.Generic;
using Intel.Utilities;
using Intel.PerfTune.VirtualDevices;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.GenericParameters.ReadOnly;
using Intel.GenericParameters.FullControl;

namespace Intel.PerfTune.Plugins
{
    public abstract class GenericCommandHandler
    {
        #region Properties

        /// <summary>
        /// Guards the three per-instance mapping dictionaries.
        /// </summary>
        protected object m_Lock = new object();

        /// <summary>
        /// Static, so one lock is shared by every handler in the process; it guards the static
        /// mapping dictionaries.
        /// </summary>
        protected static object TheLock = new object();

        /// <summary>
        /// Raised under m_InitObject when no item in m_ItemInitList is still NOT_INITIALIZED.
        /// </summary>
        public DelegateCommandHandler OnInitialized;

        protected IVirtualDeviceCommandProcessor m_VdCommandProcessor;

        /// <summary>
        /// Read without a lock by the polling loop in _CommonInitHandler while reply callbacks set
        /// it to INITIALIZED.
        /// </summary>
        protected InitStatus m_Complete = InitStatus.NOT_INITIALIZED;

        /// <summary>
        /// Status per item; initialization counts as complete once no value here is
        /// NOT_INITIALIZED, so an empty list completes at once.
        /// </summary>
        protected Dictionary<ItemId, InitStatus> m_ItemInitList = new Dictionary<ItemId, InitStatus>();

        protected object m_InitObject = new object();

        #region ItemDiscovery Virtual Device Static Maps

        protected Dictionary<ItemId, IParameterReader> m_ItemParameterList = new Dictionary<ItemId, IParameterReader>();

        protected Dictionary<IParameterReader, ItemId> m_ParameterItemList = new Dictionary<IParameterReader, ItemId>();

        protected Dictionary<ItemId, IInitializedSetting> m_InitializedSettings = new Dictionary<ItemId, IInitializedSetting>();

        protected static Dictionary<ItemId, IParameterReader> TheItemParameterList = new Dictionary<ItemId, IParameterReader>();

        protected static Dictionary<IParameterReader, ItemId> TheParameterItemList = new Dictionary<IParameterReader, ItemId>();

        protected static Dictionary<ItemId, IInitializedSetting> TheInitializedSettings = new Dictionary<ItemId, IInitializedSetting>();

        #endregion ItemDiscovery Virtual Device Static Maps

        /// <summary>
        /// Null when the parameterless constructor is used; _CommonInitHandler checks for that
        /// before setting it.
        /// </summary>
        protected System.Threading.ManualResetEvent m_synchEvent;

        /// <summary>
        /// Incremented atomically once per init message that SendMessage accepted.
        /// </summary>
        protected long m_TotalInitMsgSent = 0;

        protected long m_TotalInitMsgCompleted = 0;

        #endregion

        #region Methods

        #region Private Methods Section
        protected abstract void _InitializationResponse(IVirtualDeviceCommandMessage sender, EventId IdOfEvent, ItemId IdOfItem, ErrorTypes status,
               Object ReturnValue, List<Exception> ErrorInfo);

        /// <summary>
        /// Adds a missing key; if the key exists with a value that is not Equal, logs a warning and
        /// overwrites it. An equal value leaves the entry untouched and logs nothing.
        /// </summary>
        private void _AddMapping<TK, TV>(string dictionary_name, IDictionary<TK, TV> dictionary, TK key, TV value)
        {
            // add or replace param/item mapping
            if(!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
            else if(!dictionary[key].Equals(value))
            {
                LoggerBase<Logger>.TraceWarn("Replacing {0}[{1}].", dictionary_name, key);
                dictionary[key] = value;
            }
        }
        #endregion

        #region Protected Methods Section

        /// <summary>
        /// Returns false without touching any map when parameter or setting is null; otherwise
        /// stores all three mappings and returns true.
        /// </summary>
        protected bool _AddMappings(ItemId item_id, IParameterReader parameter, IInitializedSetting setting)
        {
            bool success = false;

            if(parameter == null)
            {
                LoggerBase<Logger>.TraceWarn("Unable to map {0} due to null parameter.", item_id);
            }
            else if(setting == null)
            {
                LoggerBase<Logger>.TraceWarn("Unable to map {0} due to null setting.", item_id);
            }
            else
            {
                // assign itemIdString to parameter
                IParameter writable_parameter = parameter as IParameter;
                if(writable_parameter != null)
                {
                    // Parameters that are also writable receive the item id as text, so they can
                    // name their own item.
                    writable_parameter.ItemIdString = item_id.ToString();
                }

                // add to instance dictionaries
                lock(m_Lock)
                {
                    // Dictionary.Add throws on a duplicate key: each item and each parameter may
                    // be mapped only once per instance.
                    m_ItemParameterList.Add(item_id, parameter);
                    m_ParameterItemList.Add(parameter, item_id);
                    m_InitializedSettings.Add(item_id, setting);
                }

                // add to global (static) dictionaries - allow other processes to see all items
                lock(TheLock)
                {
                    // These static maps are shared by every handler in the process and guarded by
                    // TheLock, not m_Lock. A later handler's mapping replaces an earlier one.
                    _AddMapping("TheItemParameterList", TheItemParameterList, item_id, parameter);
                    _AddMapping("TheParameterItemList", TheParameterItemList, parameter, item_id);
                    _AddMapping("TheInitializedSettings", TheInitializedSettings, item_id, setting);
                }

                success = true;
            }

            return success;
        }

        protected virtual void _CommonInitHandler()
        {
            if(m_VdCommandProcessor == null)
            {
                return;
            }

            VirtualDeviceInitCommand cmdUnsupported;
            bool success;
            List<ItemId> remove_list = new List<ItemId>();

            // Subscribes before any message is sent, so an unsupported reply that arrives during
            // the sends is still recorded.
            m_VdCommandProcessor.OnItemNotSupported += _UnsupportedItemResponse;

            // Iterates a snapshot of the keys, because reply callbacks may change item status
            // while messages are still being sent.
            foreach(ItemId item in new List<ItemId>(m_ItemInitList.Keys))
            {
                cmdUnsupported = new VirtualDeviceInitCommand(item, _InitializationResponse);
                m_VdCommandProcessor.AddErrorInfo(cmdUnsupported.IdOfEvent);
                success = m_VdCommandProcessor.SendMessage(cmdUnsupported);
                if(!success)
                {
                    // A rejected send means the hardware cannot be reached, so the item is marked
                    // NOT_SUPPORTED below rather than waited on.
                    remove_list.Add(item);
                }
                else
                {
                    System.Threading.Interlocked.Increment(ref m_TotalInitMsgSent);

                    LoggerBase<Logger>.Trace("{0} should be supported. Initialization message sent.", item);
                }
            }

            LoggerBase<Logger>.Trace("{0} Virtual Device Init messages were sent.", System.Threading.Interlocked.Read(ref m_TotalInitMsgSent));

            lock(m_InitObject)
            {
                foreach(ItemId item in remove_list)
                {
                    LoggerBase<Logger>.Trace("{0} is unsupported. Failed to detect presence of hardware.", item);
                    m_ItemInitList[item] = InitStatus.NOT_SUPPORTED;
                }

                // For example, with three items where one send failed, two stay NOT_INITIALIZED
                // and completion waits for replies. If all three sends failed, completion happens
                // here.
                if(!m_ItemInitList.ContainsValue(InitStatus.NOT_INITIALIZED))
                {
                    LoggerBase<Logger>.Trace("Initialization/Finalization: Virtual Devices are Initialized (occurred in Common Init Handler)");
                    m_Complete = InitStatus.INITIALIZED;
                    if(OnInitialized != null)
                        OnInitialized(this);
                }
            }

            // Polls every 50 ms. The loop exits once a callback on another thread marks completion
            // or the processor flags a fatal error.
            while(m_Complete == InitStatus.NOT_INITIALIZED && !m_VdCommandProcessor.FatalError)
            {
                System.Threading.Thread.Sleep(50);
            }
            // batches of commands have been initialized or fatal error - release the return and synch object
            if(m_synchEvent != null)
                m_synchEvent.Set();

            if(m_VdCommandProcessor.FatalError)
            {
                // Raised only after the sync event is set, so no waiter stays blocked.
                throw new System.ApplicationException("Fatal Error occurred during initialization of the service.");
            }
        }

        protected void _UnsupportedItemResponse(ItemId IdOfItem)
        {
            LoggerBase<Logger>.TraceWarn("Unsupported Response: {0}. Virtual Device failed to initialize itself with underlying hardware.", IdOfItem);
            lock(m_InitObject)
            {
                // The indexer adds the item if it was not listed, and otherwise overwrites its
                // status.
                m_ItemInitList[IdOfItem] = InitStatus.NOT_SUPPORTED;
                // This is the same completion check as in _CommonInitHandler, so whichever update
                // resolves the last outstanding item raises OnInitialized.
                if(!m_ItemInitList.ContainsValue(InitStatus.NOT_INITIALIZED))
                {
                    LoggerBase<Logger>.Trace("Initialization/Finalization: Virtual Devices are Initialized (in Unsupported Response)");
                    m_Complete = InitStatus.INITIALIZED;
                    if(OnInitialized != null)
                        OnInitialized(this);
                }
            }
        }

        #endregion

        public GenericCommandHandler()
            : this(null)
        {
        }

        public GenericCommandHandler(System.Threading.ManualResetEvent synch)
        {
            m_synchEvent = synch;
        }

        #endregion

        public IDictionary<ItemId, IParameterReader> GetItemParameterList()
        {
            // Builds the result from the per-instance map only; items mapped by other handlers
            // appear only in the static maps.
            return TypeHelperFunctions.CopyDictionaryByRef<Dictionary<ItemId, IParameterReader>, ItemId, IParameterReader>(m_ItemParameterList);
        }
    }
}
