/*
 * Converts one raw Heceta byte into a float reading for temperature or voltage-rail monitors, with
 * register selection inherited from HecetaDataMonitor. Temperatures go through
 * ConvertTemperatureByteToFloat with a flag set only for the two CPU items. Voltages go through
 * ConvertVoltageByteToFloat, which also receives the item id.
 */
using System;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
namespace Intel.PerfTune.DeviceData
{
    using HecetaInfo = Intel.PerfTune.DeviceData.Thermals.HecetaInfo;

    internal class HecetaTempVoltageMonitor : HecetaDataMonitor<float>
    {
        public HecetaTempVoltageMonitor(ItemId item_id, float range_min, float range_max)
            : base(item_id, range_min, range_max)
        {
            // Empty
        }

        public HecetaTempVoltageMonitor(ItemId item_id, float range_min, float range_max, float normal_min,
            float normal_max, float warning_danger_low, float warning_danger_high)
            : base(item_id, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {
            // Empty
        }

        public override float GetValueFromData(object hardwareData)
        {
            if ((ItemId.UNKNOWN_OTHER_TEMPERATURE_MONITOR <= IdOfItem) && (IdOfItem <= ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR))
            {
                // CPU_CORE_TEMPERATURE_MONITOR and CPU_DIE_TEMPERATURE_MONITOR are converted with the flag set, and every
                // other temperature item is converted with it clear.
                return HecetaInfo.ConvertTemperatureByteToFloat((byte)hardwareData, (IdOfItem == ItemId.CPU_DIE_TEMPERATURE_MONITOR) || (IdOfItem == ItemId.CPU_CORE_TEMPERATURE_MONITOR));
            }
            else if ((ItemId.UNKNOWN_OTHER_VOLT_RAIL_MONITOR <= IdOfItem) && (IdOfItem <= ItemId.PCH_VOLTAGE_MONITOR))
            {
                // Unlike the temperature path, the voltage conversion is given the item id as well
                // as the unboxed byte.
                return HecetaInfo.ConvertVoltageByteToFloat(IdOfItem, (byte) hardwareData);
            }

            throw new Exception("Unhandled ItemId: " + IdOfItem);
        }

        public override object Clone()
        {
            // Copies the range and all four thresholds through the seven-argument constructor, so
            // the ordering checks run again on the copy.
            return new HecetaTempVoltageMonitor(IdOfItem, Minimum, Maximum, NormalMin, NormalMax, LowWarningThreshold,
                HighWarningThreshold);
        }
    }
}
