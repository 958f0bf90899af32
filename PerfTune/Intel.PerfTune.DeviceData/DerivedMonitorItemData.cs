using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// A monitor with no device of its own: the virtual device computes its value from the items
    /// it is derived from, so it sends no hardware command and takes the computed value as is.
    /// </summary>
    internal class DerivedMonitorItemData<T> : MonitorItemData<T> where T : struct, IComparable
    {
        public DerivedMonitorItemData(ItemId item, T min, T max)
            : base(item, min, max)
        {
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        public override T GetValueFromData(object hardwareData)
        {
            return (T)TypeHelperFunctions.ConvertNumericIComparable(typeof(T), (IComparable)hardwareData);
        }

        public override object Clone()
        {
            return new DerivedMonitorItemData<T>(IdOfItem, Minimum, Maximum);
        }
    }
}
