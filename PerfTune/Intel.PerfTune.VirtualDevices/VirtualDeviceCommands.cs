using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.ItemPrioritization;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Asks the device of an item to detect it; the answer carries the item's initialized setting
    /// or monitor.
    /// </summary>
    public sealed class VirtualDeviceInitCommand : BaseVirtualDeviceCommandMessage
    {
        public VirtualDeviceInitCommand(ItemId item, VirtualDeviceResponse responseMethod)
            : base(item, VirtualDeviceCommandType.INITIALIZE_ITEM, Prioritization.GetPriority(item), responseMethod)
        {
            m_MessageReady = true;
        }
    }

    /// <summary>
    /// Reads the current value of an item.
    /// </summary>
    public sealed class VirtualDeviceReadCommand : BaseVirtualDeviceCommandMessage
    {
        public VirtualDeviceReadCommand(ItemId item, VirtualDeviceResponse responseMethod)
            : base(item, VirtualDeviceCommandType.READ_ITEM, Prioritization.GetPriority(item), responseMethod)
        {
            m_MessageReady = true;
        }
    }

    /// <summary>
    /// Writes a run-time value of a setting; the answer is true once it is written.
    /// </summary>
    public sealed class VirtualDeviceApplyCommand : BaseVirtualDeviceCommandMessage
    {
        public VirtualDeviceApplyCommand(ItemId item, VirtualDeviceResponse responseMethod, object value)
            : base(item, VirtualDeviceCommandType.APPLY_ITEM, Prioritization.GetPriority(item), responseMethod)
        {
            Value = value;
            m_MessageReady = true;
        }

        public object Value { get; private set; }
    }

    /// <summary>
    /// Saves a setting's value for the next boot; the answer is true once it is saved.
    /// </summary>
    public sealed class VirtualDeviceCommitCommand : BaseVirtualDeviceCommandMessage
    {
        public VirtualDeviceCommitCommand(ItemId item, VirtualDeviceResponse responseMethod, object value)
            : base(item, VirtualDeviceCommandType.COMMIT_ITEM, Prioritization.GetPriority(item), responseMethod)
        {
            Value = value;
            m_MessageReady = true;
        }

        public object Value { get; private set; }
    }
}
