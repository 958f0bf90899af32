/*
 * Reads the temperature of a DIMM thermal sensor over SMBus. It sends no initialization commands,
 * issues one byte read per poll at the sensor address picked from the item ID, and decodes that
 * byte as a signed whole number.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData.Thermals;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// The temperature of a DIMM channel from the thermal sensor on its DIMM (an SMBus device):
    /// whole degrees C in the sensor's temperature register.
    /// </summary>
    internal class DimmTemperatureFloatMonitor : MonitorItemData<float>
    {
        public DimmTemperatureFloatMonitor(ItemId item, float range_min, float range_max, float normal_min, float normal_max,
            float warning_danger_low, float warning_danger_high)
            : base(item, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> ret = new List<IHardwareCommandMessage>();
            ret.Add(new SmbusByteReadCommandMessage(ThermalSensorInfo.SensorAddress(IdOfItem), ThermalSensorInfo.TemperatureRegister, hwResponse, exceptionContext));
            return ret;
        }

        public override float GetValueFromData(object hardwareData)
        {
            // Casting the byte through sbyte treats it as two's complement, so raw values 128 to
            // 255 become negative. For example, 0xF6 (246) gives -10 and 0x2D gives 45.
            return (sbyte)(byte)hardwareData;
        }

        public override object Clone()
        {
            // Only the ranges and thresholds are passed on, so the clone starts without the last
            // read value.
            return new DimmTemperatureFloatMonitor(IdOfItem, Minimum, Maximum, NormalMin, NormalMax, LowWarningThreshold, HighWarningThreshold);
        }
    }
}
