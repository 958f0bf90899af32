using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// A virtual device that also offers derived items: values computed from the values of other
    /// items (their dependencies), which any device may own.
    /// </summary>
    internal abstract class DefaultDerivedMonitorDeviceImplementation : DefaultVirtualDeviceImpl
    {
        #region Constants/Members
        protected IDictionary<ItemId, OverrideHandlers> m_OverridesDerived = new Dictionary<ItemId, OverrideHandlers>();

        // derived item -> the items it is computed from
        protected IDictionary<ItemId, List<ItemId>> m_ItemsToDerived = new Dictionary<ItemId, List<ItemId>>();

        // outstanding derived reads, by derived item and event of the command asking for them
        protected IDictionary<CommandTrackingKey, DerivedMonitorCommandCompletionSet> m_DerivedMonitorReadCommandDictionary = new Dictionary<CommandTrackingKey, DerivedMonitorCommandCompletionSet>();

        // the commands of the outstanding derived reads, by event
        protected IDictionary<EventId, IVirtualDeviceCommandProcessing> m_CommandMessageList = new Dictionary<EventId, IVirtualDeviceCommandProcessing>();
        #endregion Constants/Members

        protected DefaultDerivedMonitorDeviceImplementation(HardwareCommandProcessor hwCommandProcessor, VirtualDeviceCommandProcessor vdCommandProcessor)
            : base(hwCommandProcessor, vdCommandProcessor)
        {
        }

        protected override IDictionary<ItemId, OverrideHandlers> _OverrideTable(bool derived)
        {
            return derived ? m_OverridesDerived : m_Overrides;
        }

        internal override OverrideHandlers GetOverrides(ItemId item)
        {
            OverrideHandlers handlers;
            return m_OverridesDerived.TryGetValue(item, out handlers) ? handlers : base.GetOverrides(item);
        }

        /// <summary>
        /// The items a derived item is computed from; empty for any other item.
        /// </summary>
        internal List<ItemId> GetDependencies(ItemId derivedItem)
        {
            List<ItemId> deps;
            return m_ItemsToDerived.TryGetValue(derivedItem, out deps) ? new List<ItemId>(deps) : new List<ItemId>();
        }

        protected void _AddDerivedItemDependency(ItemId derivedItem, ItemId dependency)
        {
            List<ItemId> deps;
            if (!m_ItemsToDerived.TryGetValue(derivedItem, out deps))
            {
                deps = new List<ItemId>();
                m_ItemsToDerived.Add(derivedItem, deps);
            }
            if (!deps.Contains(dependency))
                deps.Add(dependency);
        }

        /// <summary>
        /// Reads every dependency of a derived item from the device that owns it, then answers the
        /// command with the value computed from them.
        /// </summary>
        protected void _DerivedMonitorProcessReadCommand(IVirtualDeviceCommandProcessing cmdMsg)
        {
            IVirtualDeviceCommandMessage msg = (IVirtualDeviceCommandMessage)cmdMsg;
            CommandTrackingKey key = new CommandTrackingKey { KeyItemId = msg.IdOfItem, KeyEventId = msg.IdOfEvent };
            List<ItemId> deps = GetDependencies(msg.IdOfItem);
            DerivedMonitorCommandCompletionSet completion = new DerivedMonitorCommandCompletionSet
            {
                eventCounter = deps.Count,
                eventHandler = msg.ResponseHandler,
                eventIdItemIdValues = new List<DerivedMonitorEventIdItemIdAndValue>()
            };
            m_DerivedMonitorReadCommandDictionary[key] = completion;
            m_CommandMessageList[msg.IdOfEvent] = cmdMsg;
            try
            {
                foreach (ItemId dep in deps)
                {
                    completion.eventIdItemIdValues.Add(new DerivedMonitorEventIdItemIdAndValue
                    {
                        localEvent = msg.IdOfEvent,
                        localItemId = dep,
                        value = m_VdCommandProcessor.ReadItem(dep)
                    });
                    completion.eventCounter--;
                }
                IComparable result;
                _DerivedMonitorFinalizeResult(key, out result);
                m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, result);
            }
            finally
            {
                m_DerivedMonitorReadCommandDictionary.Remove(key);
                m_CommandMessageList.Remove(msg.IdOfEvent);
            }
        }

        /// <summary>
        /// A derived item has no default of its own: it is computed from its dependencies' values.
        /// </summary>
        protected void _DerivedMonitorProcessReadDefaultCommand(IVirtualDeviceCommandProcessing cmdMsg)
        {
            _DerivedMonitorProcessFixedValueCommand(cmdMsg, d => d.SystemDefaultValue);
        }

        protected void _DerivedMonitorProcessReadValueAtBootCommand(IVirtualDeviceCommandProcessing cmdMsg)
        {
            _DerivedMonitorProcessFixedValueCommand(cmdMsg, d => d.ValueOnBoot);
        }

        private void _DerivedMonitorProcessFixedValueCommand(IVirtualDeviceCommandProcessing cmdMsg, Func<IInitializedSetting, IComparable> valueOf)
        {
            ItemId item = ((IVirtualDeviceCommandMessage)cmdMsg).IdOfItem;
            IDictionary<ItemId, IComparable> values = new Dictionary<ItemId, IComparable>();
            foreach (ItemId dep in GetDependencies(item))
            {
                values.Add(dep, valueOf(m_VdCommandProcessor.GetItemData(dep)));
            }
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, _CalculateDerivedValue(cmdMsg, item, values));
        }

        protected override void _ProcessCalculateDerivedValue(IVirtualDeviceCommandProcessing cmdMsg)
        {
            BaseVirtualDeviceCommandMessage msg = (BaseVirtualDeviceCommandMessage)cmdMsg;
            m_VdCommandProcessor.Respond(cmdMsg, ErrorTypes.NoError, _CalculateDerivedValue(cmdMsg, msg.IdOfItem, msg.ParameterList));
        }

        /// <summary>
        /// Computes the value of a finished derived read from the dependency values gathered for it.
        /// </summary>
        protected virtual void _DerivedMonitorFinalizeResult(CommandTrackingKey CompletedItemIdAndEventId, out IComparable FinalizedReturnValue)
        {
            IDictionary<ItemId, IComparable> values = new Dictionary<ItemId, IComparable>();
            foreach (DerivedMonitorEventIdItemIdAndValue v in m_DerivedMonitorReadCommandDictionary[CompletedItemIdAndEventId].eventIdItemIdValues)
            {
                values.Add(v.localItemId, v.value);
            }
            FinalizedReturnValue = _CalculateDerivedValue(m_CommandMessageList[CompletedItemIdAndEventId.KeyEventId], CompletedItemIdAndEventId.KeyItemId, values);
        }

        protected abstract IComparable _CalculateDerivedValue(IVirtualDeviceCommandProcessing vdcmdproc, ItemId derivedItem, IDictionary<ItemId, IComparable> inputList);
    }
}
