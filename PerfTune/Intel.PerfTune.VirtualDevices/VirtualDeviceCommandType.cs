/*
 * Lists the kinds of virtual device command as byte values; UNKNOWN_COMMAND is zero, so an unset
 * value reads as unknown.
 */
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.VirtualDevices
{
    public enum VirtualDeviceCommandType : byte
    {
        UNKNOWN_COMMAND=0x00,
        READ_ITEM,
        APPLY_ITEM,
        READ_COMMITTED_ITEM,
        COMMIT_ITEM,
        INITIALIZE_ITEM,
        READ_ITEM_DEFAULT,
        READ_ITEM_VALUE_AT_BOOT,
        CALCULATE_DERIVED_VALUE,
        READ_DERIVED_DEPENDENCY,
    }
}
