namespace Intel.PerfTune.DeviceData.Thermals
{
    using System;
    using Intel.PerfTune.CommonDefs;
    using SmbusAccessLib;

    /// <summary>
    /// The thermal sensors on the DIMMs (one SMBus device per channel, at 18h + channel, whole
    /// degrees C in register 05h), used when the BIOS reports no DIMM temperatures.
    /// </summary>
    internal class ThermalSensorInfo
    {
        internal const byte FirstSensorAddress = 0x18;
        internal const byte TemperatureRegister = 0x05;

        private static ThermalSensorInfo TheThermalSensorInfo;
        private static readonly object TheLock = new object();
        private readonly SmbusControlClass m_Smbus;

        private ThermalSensorInfo()
        {
            m_Smbus = new SmbusControlClass();
        }

        public static ThermalSensorInfo GetThermalSensorInfo()
        {
            lock (TheLock)
            {
                if (TheThermalSensorInfo == null)
                {
                    TheThermalSensorInfo = new ThermalSensorInfo();
                }
                return TheThermalSensorInfo;
            }
        }

        /// <summary>The SMBus address of the sensor of a DIMM channel item.</summary>
        internal static byte SensorAddress(ItemId item)
        {
            int channel = (item == ItemId.MEM_TEMPERATURE_MONITOR) ? 0 : (item - ItemId.MEM2_TEMPERATURE_MONITOR) + 1;
            return (byte)(FirstSensorAddress + channel);
        }

        /// <summary>True when a sensor answers at the channel's address.</summary>
        public bool _IsDevicePresent(ItemId item)
        {
            try
            {
                byte value;
                m_Smbus.ByteRead(SensorAddress(item), TemperatureRegister, out value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
