/*
 * Holds a setting in DiskStoreDevice instead of hardware. Apply and commit both write the value to
 * the store and to Value, and return empty message lists. Reads ignore the hardware data: they
 * return the stored value, or Value when nothing is stored. The object overloads from
 * ISettingItemData unbox the value and forward it to the typed methods.
 */
using System;
using System.Collections.Generic;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// An item kept in the disk store instead of hardware: applying it stores the value, reading
    /// it gives the stored value (or the current one when nothing is stored).
    /// </summary>
    internal class DiskItemData<T> : BaseItemData<T>, ISettingItemData<T> where T : struct, IComparable
    {
        public DiskItemData(ItemId item, bool value_writable, bool reboot_required)
            : base(item, value_writable, reboot_required, SettingModes.Discrete, ParameterConstraintTypes.Discrete)
        {
            m_ApplySupported = value_writable;
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        public List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // The store is written as soon as the message list is requested, not when any message
            // runs, so building the list is the whole apply.
            DiskStoreDevice.WriteCurrentValue(IdOfItem, appliedSetting);
            Value = appliedSetting;
            return new List<IHardwareCommandMessage>();
        }

        public List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // Commit does exactly what apply does, so it rewrites the same store entry.
            return GetApplyMessage(commitSetting, hwResponse, exceptionContext);
        }

        List<IHardwareCommandMessage> ISettingItemData.GetApplyMessage(object appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // This unboxing cast needs the exact type T. A boxed int passed for a long item throws
            // InvalidCastException.
            return GetApplyMessage((T)appliedSetting, hwResponse, exceptionContext);
        }

        List<IHardwareCommandMessage> ISettingItemData.GetCommitMessage(object commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return GetCommitMessage((T)commitSetting, hwResponse, exceptionContext);
        }

        public override T GetValueFromData(object hardwareData)
        {
            IComparable stored = DiskStoreDevice.ReadCurrentValue(IdOfItem);
            // The stored value is rebuilt from its saved type name. The cast throws if that type
            // differs from T.
            return (stored == null) ? Value : (T)stored;
        }

        public override object Clone()
        {
            return new DiskItemData<T>(IdOfItem, IsValueWritable, IsRebootRequired);
        }
    }
}
