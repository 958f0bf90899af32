using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Looks up the device data of an item with values of type T; null when the board lacks it.
    /// </summary>
    internal delegate void GetItemDataHandler<T>(ItemId item, out IItemData<T> itemData);

    /// <summary>
    /// The handlers a virtual device registers for one or more items: where their device data
    /// comes from, and the commands it processes its own way. A null field means the default.
    /// </summary>
    internal class OverrideHandlers
    {
        public GetItemDataHandler<float> GetItemDataFloat;
        public GetItemDataHandler<int> GetItemDataInt;
        public GetItemDataHandler<bool> GetItemDataBool;
        public GetItemDataHandler<ushort> GetItemDataUShort;
        public GetItemDataHandler<ThermalControlMode> GetItemDataTcm;

        public ProcessVirtualDeviceCommand ProcessApply;
        public ProcessVirtualDeviceCommand ProcessRead;
        public ProcessVirtualDeviceCommand ProcessReadDerivedDependency;
        public ProcessVirtualDeviceCommand ProcessReadDefault;
        public ProcessVirtualDeviceCommand ProcessReadValueAtBoot;
    }
}
