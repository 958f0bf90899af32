using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Common part of every virtual device command: the item, its event id, priority and the
    /// response delegate the processor answers through.
    /// </summary>
    public abstract class BaseVirtualDeviceCommandMessage : IVirtualDeviceCommandMessage, IVirtualDeviceCommandProcessing
    {
        protected IDictionary<ItemId, IComparable> m_ParameterList;
        protected Boolean m_MessageReady;

        private readonly VirtualDeviceCommandType m_CommandType;
        private readonly MessagePriority m_Priority;

        protected BaseVirtualDeviceCommandMessage(ItemId item, VirtualDeviceCommandType commandType, MessagePriority priority, VirtualDeviceResponse responseMethod)
        {
            IdOfItem = item;
            IdOfEvent = EventIdGenerator.GenerateEventId();
            ResponseHandler = responseMethod;
            m_CommandType = commandType;
            m_Priority = priority;
        }

        public EventId IdOfEvent { get; set; }

        public ItemId IdOfItem { get; set; }

        public VirtualDeviceResponse ResponseHandler { get; set; }

        /// <summary>
        /// The dependency values a derived-value command carries; null for other commands.
        /// </summary>
        public IDictionary<ItemId, IComparable> ParameterList
        {
            get { return m_ParameterList; }
        }

        ProcessVirtualDeviceCommand IVirtualDeviceCommandProcessing.ProcessCommand { get; set; }

        MessagePriority IVirtualDeviceCommandProcessing.PriorityLevel
        {
            get { return m_Priority; }
        }

        Boolean IVirtualDeviceCommandProcessing.MessageReady
        {
            get { return m_MessageReady; }
        }

        VirtualDeviceCommandType IVirtualDeviceCommandProcessing.MessageCommandType
        {
            get { return m_CommandType; }
        }
    }
}
