using System;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData.Fans;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.DeviceData
{
    using HecetaInfo = Intel.PerfTune.DeviceData.Thermals.HecetaInfo;

    /// <summary>
    /// Turns the two tach register bytes of one fan into an RPM value; only fan speed items are
    /// handled here.
    /// </summary>
    internal class HecetaFanSpeedMonitor : HecetaDataMonitor<ushort>
    {
        public HecetaFanSpeedMonitor(ItemId item_id, ushort range_min, ushort range_max)
            : base(item_id, range_min, range_max)
        {
            // Empty
        }

        /// <summary>
        /// Takes explicit normal and warning bands, which the base class checks for ordering.
        /// </summary>
        public HecetaFanSpeedMonitor(ItemId item_id, ushort range_min, ushort range_max, ushort normal_min,
            ushort normal_max, ushort warning_danger_low, ushort warning_danger_high)
            : base(item_id, range_min, range_max, normal_min, normal_max, warning_danger_low, warning_danger_high)
        {
            // Empty
        }

        public override ushort GetValueFromData(object hardwareData)
        {
            if ((ItemId.RESERVED_MONITOR_FAN_SPEED_START <= IdOfItem) && (IdOfItem <= ItemId.RESERVED_MONITOR_FAN_SPEED_END))
            {
                var byteArr = (object[]) hardwareData;

                // If tach is not connected, value read is 0xFFFF, we report as zero speed. Otherwise,
                // to convert it to rpm, we shift the high byte 8 to the left, divide by pulse multiplier(2)
                // and convert tach to RPM
                if ((byte) byteArr[0] == 0xFF && (byte) byteArr[1] == 0xFF)
                    return 0;

                // The low byte comes first in the array, so bytes 0x10 and 0x27 give 0x2710 =
                // 10000, halved to 5000 before the RPM conversion.
                var speedTach = (ushort) (((((byte) byteArr[1]) << 8) | ((byte) byteArr[0])) / 2);
                
                return HecetaInfo.ConvertFanTachDataToRPM(speedTach);
            }

            // Any item outside FAN_1 to FAN_14 has no decoding here and fails loudly rather than
            // returning a guessed speed.
            throw new Exception("Unhandled ItemId: " + IdOfItem);
        }

        public override object Clone()
        {
            // Copies the current thresholds, so any changes made through the setters carry over to
            // the clone.
            return new HecetaFanSpeedMonitor(IdOfItem, Minimum, Maximum, NormalMin, NormalMax, LowWarningThreshold,
                HighWarningThreshold);
        }
    }
}
