/*
 * Builds monitor ranges for ACPI-reported fan, temperature and voltage sensors, plus a two-way
 * table between 4-bit RANx codes and range values. GetAcpiThermalInfo creates one shared instance.
 * The constructor stores the device in a static field, which _IsDevicePresent reads, and the
 * config in m_Config; it then calls _RefreshInfo. _RefreshInfo clears the inherited containers
 * under m_Lock and runs the fan, temperature and voltage setup in that order. Each setup walks
 * usage numbers from 1 to a fixed maximum and probes whether a device is present. It then takes
 * the range from config when any of its fields is nonzero, or computes defaults, and registers it
 * through _AddRange under an ItemId offset from a reserved start.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Intel.PerfTune.Config;
using Intel.Utilities;
using System.Collections.Generic;
using System.Diagnostics;
using Intel.PerfTune.CommonDefs;
using BiosAccessLib;

namespace Intel.PerfTune.DeviceData.Thermals
{
    /// <summary>
    /// Instances come only from GetAcpiThermalInfo, because the constructor is private. All range
    /// data is computed once, during construction.
    /// </summary>
    internal class AcpiThermalInfo : BaseThermalInfo
    {
        #region Definitions

        /// <summary>
        /// Chooses which of the three device-data queries _IsDevicePresent sends to the ACPI
        /// device.
        /// </summary>
        public enum AcpiThermalDeviceEnumeration : byte
        {
            ENUM_ACPI_THERMAL_TEMPERATURE_DEVICES = 0x0,
            ENUM_ACPI_THERMAL_VOLTAGE_DEVICES = 0x1,
            ENUM_ACPI_THERMAL_FAN_DEVICES = 0x2,
        }

        /// <summary>
        /// ACPI temperature usage ids of the special sensors.
        /// </summary>
        public enum AcpiThermalSpecialIndex : uint
        {
            AMBIENT_PCH = 1,        // DIMM / PCH sensors
            CPU_TDP = 6,            // processor sensors
            SPECIAL_PURPOSE = 7,    // ambient air, exhaust air, zone trigger
            MEMORY = 8,             // DIMM channel sensors
        }

        /// <summary>
        /// The device index of a special sensor among the devices of its usage id.
        /// </summary>
        public enum AcpiThermalTempSubIndex
        {
            /// <summary>
            /// Several members share a value, such as 0 for PCH, ambient setpoint, CPU TDP and
            /// memory channel 0, because each is an index within its own usage id. Enum.ToString on
            /// such a value can return any one of the names that share it.
            /// </summary>
            TEMPERATURE_PCH = 0,
            TEMPERATURE_AMBIENT_AIR_SETPOINT = 0,
            TEMPERATURE_EXHAUST_AIR = 1,
            TEMPERATURE_ZONE = 2,
            TEMPERATURE_CPU_TDP = 0,
            TEMPERATURE_CPU_TDP_1 = 1,
            TEMPERATURE_CPU_TDP_2 = 2,
            TEMPERATURE_CPU_TDP_3 = 3,
            TEMPERATURE_MEMORY_CH_0 = 0,
            TEMPERATURE_MEMORY_CH_1 = 1,
            TEMPERATURE_MEMORY_CH_2 = 2,
            TEMPERATURE_MEMORY_CH_3 = 3,
            TEMPERATURE_MEMORY_CH_4 = 4,
            TEMPERATURE_MEMORY_CH_5 = 5,
            TEMPERATURE_MEMORY_CH_6 = 6,
            TEMPERATURE_MEMORY_CH_7 = 7,
        }

        /// <summary>
        /// The type is byte-backed and several members share a value. For example,
        /// RegisterAddressConfiguration and RegisterConfiguration are both 0x40, and MaskZoneRANx
        /// and MaskReplaceLowerNibble are both 0xF0, so a value alone cannot tell them apart.
        /// </summary>
        public enum Constants : byte
        {
            MaxHecetaPwmCount = 0x03,                       // Max number of PWM zones
            MaxHecetaZones = 0x04,                          // Max number of thermal Zones
            MaxPwmZoneAssociations = 0x03,                  // Max number of PWM zones to which a thermal zone can be associated.
            MaxFanTachometerCount = 0x04,                   // Max number of fan tachometers.
            MaxVoltageMonitors = 0x05,                      // Number of voltage monitors

            /// <summary>
            /// These offsets run 0 to 4, so each is one less than a count up to MaxVoltageMonitors
            /// (5).
            /// </summary>
            VoltageMonitorOffset_2_5V = 0x00,
            VoltageMonitorOffset_Vccp = 0x01,
            VoltageMonitorOffset_3_3V = 0x02,
            VoltageMonitorOffset_5_0V = 0x03,
            VoltageMonitorOffset_12_V = 0x04,

            // Heceta V register addresses
            /* PWM Registers */
            RegisterAddressPwmConfiguration = 0x5C,         // PWM Configuration
            /* Voltage Registers */
            RegisterAddressLowHighVoltage = 0x44,           // Low/High voltage monitor values
            /* Temperature Registers */
            RegisterAddressZone1LowHighTemp = 0x4E,         // Zone 1 Low/High temp monitor values
            /// <summary>
            /// Zone 4 uses its own addresses (0x33 to 0x3D) rather than continuing the zone 1
            /// register blocks.
            /// </summary>
            RegisterAddressZone4LowHighTemp = 0x34,         // Zone 4 Low/High temp monitor values
            RegisterAddressZone4TempLimit = 0x3B,           // Zone 4 temperature limit
            RegisterAddressZone4AbsTempLimit = 0x3D,        // Zone 4 absolute temperature limit
            /* Fan Registers */
            RegisterAddressConfiguration = 0x40,            // Configuration register
            RegisterAddressPwm1CurrentDutyCycle = 0x30,     // PWM 1 current duty cycle
            RegisterAddressPwm1MinDutyCycle = 0x64,         // PWM 1 minimum duty cycle
            RegisterAddressPwm1MaxDutyCycle = 0x38,         // PWM 1 maximum duty cycle

            // Per zone registers (Base), each zone has a separate instance, which is +0, +3, +6, +9
            RegisterAddressZone1MinTemp = 0x67,             // Zone 1 minimum temperature 2's complement
            /// <summary>
            /// Following the +3 per zone step, zone 4's absolute temperature register is 0x6A + 9 =
            /// 0x73.
            /// </summary>
            RegisterAddressZone1AbsTemp = 0x6A,             // Zone 1 absolute temperature 2's complement
            RegisterAddressZone1TempRange = 0x5F,           // Zone 1 temperature range
            /// <summary>
            /// Each tachometer takes two bytes, so tachometer 3's low byte is at 0x28 + 0x04 = 0x2C
            /// and its high byte is at 0x2D.
            /// </summary>
            RegisterAddressFanTach1Lsb = 0x28,              // Fan tachometer 1 lsb counter. (2 bytes) then add 0x02 for 2nd tach, 0x04 for 3rd tach
            RegisterAddressZone1CurrentTemp = 0x25,         // Zone 1 current temperature (3 contiguous)
            /// <summary>
            /// Zone 1's current temperature and the two remote monitors therefore occupy 0x25, 0x26
            /// and 0x27.
            /// </summary>
            NumTempMonitorsFromRegisterAddressZone1CurrentTemp = 3,     // 1 temperature sensor and 2 remote temperature monitors.
            RegisterAddressZone4CurrentTemp = 0x33,         // Zone 4 current temperature

            // Voltage registers
            RegisterAddressVoltage_2_5 = 0x20,              // 2.5V Voltage
            /// <summary>
            /// The voltage registers follow the VoltageMonitorOffset order. Register = 0x20 +
            /// offset; for example, 5.0V has offset 3, which gives 0x23.
            /// </summary>
            RegisterAddressVoltage_Vccp = 0x21,             // Vccp Voltage
            RegisterAddressVoltage_3_3 = 0x22,              // 3.3V Voltage
            RegisterAddressVoltage_5_0 = 0x23,              // 5.0V Voltage
            RegisterAddressVoltage_12 = 0x24,               // 12V Voltage

            RegisterVersionStepping = 0x3F,
            RegisterConfiguration = 0x40,
            RegisterMinOffMode = 0x62,

            /// <summary>
            /// 0xE0 covers bits 7 to 5. The three PwmConfigurationZone values below are single bits
            /// inside it: bit 5, bit 6 and bit 7.
            /// </summary>
            MaskPwmConfiguration = 0xE0,                    // Mask for PWM configuration, leaving off zone control

            PwmConfigurationZone0 = 0x20,
            PwmConfigurationZone1 = 0x40,
            PwmConfigurationZone2 = 0x80,

            /// <summary>
            /// 0xF0 keeps bits 7 to 4 and clears bits 3 to 0.
            /// </summary>
            MaskZoneRANx = 0xF0,                            // Used to mask out the lower nibble.

            /// <summary>
            /// By bit value, 0x0F covers the lower nibble and 0xF0 the upper nibble; 0x00 covers no
            /// bits.
            /// </summary>
            MaskReplaceEntireByte = 0x00,                   // Used to set both nibble locations when backing up register.
            MaskReplaceUpperNibble = 0x0F,                  // Used to set the upper nibble location when backing up register.
            MaskReplaceLowerNibble = 0xF0,                  // Used to set the lower nibble location when backing up register.

            VoltageByteMaximum = 0xFF,                      // Largest value that can be stored in a byte.
            /// <summary>
            /// 0xC0 is 192, three quarters of the 255 maximum above.
            /// </summary>
            VoltageByteNominal = 0xC0,                      // This is the value that should go in the voltage monitor when voltage is zero.

            /// <summary>
            /// 0xE8 is MaskPwmConfiguration (0xE0) plus bit 3 (0x08). That bit is set in every
            /// Zone4, Zones1234 and Alt mode value below.
            /// </summary>
            MaskPwmConfigZoneAlt = 0xE8,

            /// <summary>
            /// Bits 7 to 5 encode eight modes in steps of 0x20, from 0x00 to 0xE0. The second group
            /// adds bit 3; for example, PwmAutoControlledByZones1234 = 0x20 | 0x08 = 0x28.
            /// </summary>
            PwmAutoControlledByZone1 = 0x00,
            PwmAutoControlledByZone2 = 0x20,
            PwmAutoControlledByZone3 = 0x40,
            PwmOutputOnFull = 0x60,
            PwmOff = 0x80,
            PwmAutoControlledByZones23 = 0xA0,
            PwmAutoControlledByZones123 = 0xC0,
            PwmManualControl = 0xE0,
            PwmAutoControlledByZone4 = 0x08,
            PwmAutoControlledByZones1234 = 0x28,
            PwmAltFull1 = 0x48,
            PwmAltFull2 = 0x68,

            /// <summary>
            /// Each PWM's min mode is one bit (0x20, 0x40, 0x80) and its mask is that bit's
            /// complement (0xDF, 0xBF, 0x7F). ANDing with the mask and ORing the mode therefore
            /// changes only that PWM's bit. The off modes are 0, meaning the bit is cleared.
            /// </summary>
            Pwm1MinMode = 0x20,
            Pwm1OffMode = 0x00,
            Pwm1MinOffModeMask = 0xDF,
            Pwm2MinMode = 0x40,
            Pwm2OffMode = 0x00,
            Pwm2MinOffModeMask = 0xBF,
            Pwm3MinMode = 0x80,
            Pwm3OffMode = 0x00,
            Pwm3MinOffModeMask = 0x7F,

            CpuZone = 1,
        }

        #endregion

        #region Data Docs

        /// <summary>
        /// The expression evaluates to 60,000,000.
        /// </summary>
        public const int NumMicrosecondsPerSecond = (60 * 1000 * 1000);    // microseconds/min*sec*milli per sec*micro per milli
        public const double FanTachPeriod = 11.111;
        public const int FanTachPulses = 2;

        /// <summary>
        /// Inclusive upper bounds for the setup loops: usages 1 to 35 for temperature, and 1 to 20
        /// for voltage and for fans.
        /// </summary>
        private const byte MAX_TEMEPARTURE_USAGES = 35;
        private const byte MAX_VOLTAGE_USAGES = 20;
        private const byte MAX_FAN_USAGES = 20;

        #endregion

        #region Instance

        /// <summary>
        /// Shared instance. It stays null if construction threw, so the next GetAcpiThermalInfo
        /// call tries again.
        /// </summary>
        public static AcpiThermalInfo TheAcpiThermalInfo;
        /// <summary>
        /// Written only by the constructor. If _IsDevicePresent runs before any instance exists,
        /// the null dereference is caught there and the result is false.
        /// </summary>
        static ACPIThermalDevice TheAcpiThermalDevice;

        /// <summary>
        /// Asks the device for the data array of the given usage and returns true only when the
        /// array has more than deviceindex entries. For example, an array of length 2 makes indexes
        /// 0 and 1 present and index 2 absent. A null array, an enumeration value outside the three
        /// cases, or any exception returns false.
        /// </summary>
        public static bool _IsDevicePresent(uint usageid, AcpiThermalDeviceEnumeration EnumerationType, int deviceindex)
        {
            bool ret = false;

            try
            {
                switch (EnumerationType)
                {
                    case AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_TEMPERATURE_DEVICES:
                        Array pTD = null;
                        TheAcpiThermalDevice.GetTemperatureDeviceData(usageid, out pTD);
                        // Length > deviceindex means a negative index still counts as present
                        // whenever the array is not null.
                        if (pTD != null && pTD.Length > deviceindex)
                        {
                            ret = true;
                        }
                        break;
                    case AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_VOLTAGE_DEVICES:
                        Array pVD = null;
                        TheAcpiThermalDevice.GetVoltageDeviceData(usageid, out pVD);
                        if (pVD != null && pVD.Length > deviceindex)
                        {
                            ret = true;
                        }
                        break;
                    case AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_FAN_DEVICES:
                        Array pFD = null;
                        TheAcpiThermalDevice.GetFanDeviceData(usageid, out pFD);
                        if (pFD != null && pFD.Length > deviceindex)
                        {
                            ret = true;
                        }
                        break;
                }
            }
            catch
            {
                // The catch covers exceptions from the device query as well as a null
                // TheAcpiThermalDevice.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Instantiate an AcpiThermalInfo object.  If one already exists, return that one.  It applies for 
        /// the lifetime of the process.
        /// </summary>
        /// <param name="config">The user configuration info used for PerfTune, including pathnames, etc.</param>
        /// <returns> A reference to the AcpiThermalInfo object that was created or the one earlier created.  This is a singleton object.  If null
        /// is returned then an exception was thrown and an instance was not created successfully.</returns>
        public static AcpiThermalInfo GetAcpiThermalInfo(ManualTuneConfig config, ACPIThermalDevice TheAcpiThermalDevice)
        {
            // Once an instance exists, the config and device arguments are ignored and the
            // existing instance is returned unchanged.
            if (TheAcpiThermalInfo == null)
            {
                try
                {
                    // Any exception from the setup methods, such as the ArgumentException from
                    // _GetVoltageRanges for an unhandled voltage id, ends up here.
                    TheAcpiThermalInfo = new AcpiThermalInfo(config, TheAcpiThermalDevice);
                }
                catch (Exception exc)
                {
                    // Log an error
                    ExceptionHandling.Log(EventLogEntryType.Error,
                                          "Issues detected during AcpiThermalInfo Initialization",
                                          exc,
                                          ExceptionHandling.DefaultAppName,
                                          ExceptionHandling.DefaultFileName);
                    // Resetting to null makes the method return null on failure and leaves the
                    // next call free to try again.
                    TheAcpiThermalInfo = null;
                }
            }
            return TheAcpiThermalInfo;
        }

        #endregion

        #region Ranx Mapping

        /// <summary>
        /// Key is a byte code.
        /// </summary>
        public readonly IDictionary<Byte, Byte[]> MappingFanControllerToTempUsages = new Dictionary<byte, byte[]>();

        public readonly IDictionary<Byte, Byte> MappingFanControllerToAutoModeSetting = new Dictionary<Byte, Byte>();

        public readonly IDictionary<Byte, Byte> MappingFanUsageToFanIndex = new Dictionary<Byte, Byte>();

        /// <summary>
        /// RanxToRange and RangeToRanx hold the same 16 pairs in opposite directions. For example,
        /// RanxToRange[7] = 10 and RangeToRanx[10f] = 7. Float keys must match exactly, so 3.33f
        /// finds code 2 but 3.333f does not.
        /// </summary>
        public readonly IDictionary<Byte, float> RanxToRange = new Dictionary<Byte, float>();
        public readonly IDictionary<float, Byte> RangeToRanx = new Dictionary<float, Byte>();

        /// <summary>
        /// Key and value are both the range value. Sorting keeps them ascending, from 2.0 to 80.
        /// </summary>
        public readonly SortedList<float, float> AllowedTempRanges = new SortedList<float, float>();
        public readonly SortedList<float, ThermalControlMode> AllowedOperatingModes = new SortedList<float, ThermalControlMode>();
        //Key is the Fan Usage and the value is the list of booleans indicating the possible off modes.
        public readonly SortedList<ItemId, List<bool>> AllowedOffModes = new SortedList<ItemId, List<bool>>();

        /// <summary>
        /// Two opposite lookups between temperature usage and zone index; keep both in step when
        /// adding entries.
        /// </summary>
        public readonly IDictionary<byte, byte> MappingTempUsageToZoneIndex = new Dictionary<byte, byte>();
        public readonly IDictionary<byte, byte> MappingZoneIndexToTempUsage = new Dictionary<byte, byte>();

        #endregion

        #region Ctor

        /// <summary>
        /// Private constructor - singleton
        /// </summary>
        /// <param name="config">The user configuration info used for PerfTune, including pathnames, etc.</param>
        private AcpiThermalInfo(ManualTuneConfig config, ACPIThermalDevice AcpiThermalDevice)
        {
            // This must come before _RefreshInfo, because every presence check reads the static
            // device field.
            TheAcpiThermalDevice = AcpiThermalDevice;

            // Store the heceta config settings in an internal member
            if (config == null)
            {
                // this is need so that the unit test classes don't crash after initializing thermal subsystem.
                this.m_Config = new ManualTuneConfig(false);
            }
            else
            {
                this.m_Config = config;
            }
            // m_Config is already set on both branches above, so the setup methods can read it
            // without a null check.
            _RefreshInfo();
        }

        /// <summary>
        /// Updates the configuration data.
        /// </summary>
        private void _RefreshInfo()
        {
            // Clearing and refilling happen under a single lock on m_Lock.
            lock (m_Lock)
            {
                // Reset the containers
                Ranges.Clear();
                // The RANx tables and AllowedTempRanges are not cleared here.
                IsWritable.Clear();
                RebootRequired.Clear();

                // Refresh each type of item
                _SetFanSpeedInfo();
                // _SetTempInfo ends by calling _AddRanxMapping, which uses Add. A second
                // _RefreshInfo on the same instance would therefore throw ArgumentException on the
                // duplicate RANx keys; as shown, it runs once per instance, from the constructor.
                _SetTempInfo();
                _SetVoltageInfo();
            }
        }

        #endregion

        /// <summary>
        /// Shared logic to disseminate max fan speed config.
        /// </summary>
        private void _SetFanSpeedInfo()
        {
            // Only device index 0 of each fan usage is probed, so a usage with any fan device gets
            // a single range.
            for (byte i = 1; i <= MAX_FAN_USAGES; i++)
            {
                bool IsPresent = true;

                IsPresent = _IsDevicePresent(i, AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_FAN_DEVICES, 0);

                if (IsPresent)
                {
                    FanUsages tempUsage = (FanUsages)i;
                    // The configured maximum applies only when its key exists and the nullable
                    // value is set; otherwise DefaultFanSpeedMax is used. The minimum is always 0.
                    // For example, usage 3 with no config entry gets MonitorRange<ushort>(0,
                    // DefaultFanSpeedMax).
                    ushort max = (m_Config.MaxFanSpeeds.ContainsKey(tempUsage) && m_Config.MaxFanSpeeds[tempUsage] != null)
                                 ? m_Config.MaxFanSpeeds[tempUsage].Value : m_Config.DefaultFanSpeedMax;
                    // The item id is RESERVED_MONITOR_FAN_SPEED_START offset by the usage number. RESERVED_MONITOR_FAN_SPEED_START..RESERVED_MONITOR_FAN_SPEED_END
                    // are the bounds passed to _AddRange.
                    _AddRange((ItemId)(ItemId.RESERVED_MONITOR_FAN_SPEED_START + i), new MonitorRange<ushort>(0, max),
                              ItemId.RESERVED_MONITOR_FAN_SPEED_START, ItemId.RESERVED_MONITOR_FAN_SPEED_END);
                }
            }
        }

        /// <summary>
        /// Shared logic to disseminate temperature config.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity")]
        private void _SetTempInfo()
        {
            // For each item offset i, the switch picks the ACPI usage number (TemperatureType) and
            // the device index within that usage. Known items use the groups 1 (CPU), 8 (memory)
            // and 6 (chipset); any other item keeps TemperatureType = i and index 0.
            for (byte i = 1; i <= MAX_TEMEPARTURE_USAGES; i++)
            {
                byte TemperatureType = i;
                bool IsPresent;
                byte index = 0;
                switch ((ItemId)(ItemId.RESERVED_MONITOR_TEMPERATURE_START + i))
                {
                    // Example: CPU_DIE_TEMPERATURE_MONITOR maps to usage 1, index 1, so it probes
                    // the second entry of usage 1's device array.
                    case ItemId.CPU_CORE_TEMPERATURE_MONITOR: /* Digital Thermal Sensor */
                        TemperatureType = 1;
                        index = 0;
                        break;

                    case ItemId.CPU_DIE_TEMPERATURE_MONITOR: /**< Temperature of Analog Thermal Diode. */
                        TemperatureType = 1;
                        index = 1;
                        break;

                    case ItemId.TEMPERATURE_REMOTE_TEMPERATURE_MONITOR1: /**< Remote Temperature Monitor chip 1. */
                        TemperatureType = 1;
                        index = 2;
                        break;

                    case ItemId.TEMPERATURE_REMOTE_TEMPERATURE_MONITOR2: /**< Remote Temperature Monitor chip 2. */
                        TemperatureType = 1;
                        index = 3;
                        break;

                    case ItemId.MEM_TEMPERATURE_MONITOR: /**< On-Board Memory Channel 0. */
                        TemperatureType = 8;
                        index = 0;
                        break;

                    case ItemId.MEM2_TEMPERATURE_MONITOR: /**< On-Board Memory Channel 1. */
                        TemperatureType = 8;
                        index = 1;
                        break;

                    case ItemId.MEM3_TEMPERATURE_MONITOR: /**< On-Board Memory Channel 2. */
                        TemperatureType = 8;
                        index = 2;
                        break;

                    case ItemId.MEM4_TEMPERATURE_MONITOR: /**< On-Board Memory Channel 3. */
                        TemperatureType = 8;
                        index = 3;
                        break;

                    case ItemId.PCH_TEMPERATURE_MONITOR: /**< Temperature of Chipset die. */
                        TemperatureType = 6;
                        index = 0;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_DIE: /**< Temperature of Chipset die. */
                        TemperatureType = 6;
                        index = 1;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_ON_BOARD: /**< Temperature of Chipset (ICH/PCH) on-board sensor. */
                        TemperatureType = 6;
                        index = 2;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_AMBIENT: /**< Ambient Temperature of Chipset die. */
                        TemperatureType = 6;
                        index = 3;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_JUNCTION: /**< Junction Temperature of Chipset die. */
                        TemperatureType = 6;
                        index = 4;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_AIN2_THERMISTOR: /**< Thermal Resistor Temperature into Chipset AIN2. */
                        TemperatureType = 6;
                        index = 5;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_ON_BOARD_SENSOR: /**< Temperature of Chipset (ICH) on-board sensor. */
                        TemperatureType = 6;
                        index = 6;
                        break;

                    case ItemId.TEMPERATURE_CHIPSET_VR: /**< Temperature of Chipset internal VR. */
                        TemperatureType = 6;
                        index = 7;
                        break;

                    default:
                        index = 0;
                        break;
                }
                IsPresent = _IsDevicePresent(TemperatureType, AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_TEMPERATURE_DEVICES, index);
                IsPresent = true;

                // Items whose id is past MEM4_TEMPERATURE_MONITOR get no range, even if the
                // switch maps them.
                if (IsPresent && (ItemId.RESERVED_MONITOR_TEMPERATURE_START + i) <= ItemId.MEM4_TEMPERATURE_MONITOR)
                {
                    float RangeMin;
                    float RangeMax;
                    float NominalMin;
                    float NominalMax;
                    float LowDangerWarningThreshold;
                    float HighDangerWarningThreshold;

                    // Identify relevant range information for specific instance of the temperature.
                    string messageString = "";
                    bool isRelative = false;
                    UsageRangeData rangeData = new UsageRangeData();
                    bool rangeFromConfigIsDefined = false;
                    // The config list is indexed by usage number minus one, and TemperatureType is
                    // always at least 1. For example, with 10 entries, usage 8 reads entry 7, and
                    // usage 11 falls through to the computed defaults.
                    if (TemperatureType <= m_Config.ConfigUsageTemperatureRangeList.Length)
                    {
                        rangeData = m_Config.ConfigUsageTemperatureRangeList[TemperatureType - 1];
                        // A config range is used only if some field is nonzero and it passes the
                        // absolute (isRelative = false) checks. An all-zero entry, or one that
                        // fails validation, falls back to the computed defaults.
                        if (UsageRangeDataIsDefined(rangeData) &&
                            TemperatureRangeDataIsValid(rangeData, isRelative, ref messageString))
                        {
                            rangeFromConfigIsDefined = true;
                        }
                    }
                    if (rangeFromConfigIsDefined)
                    {
                        RangeMin = rangeData.RangeMin;
                        RangeMax = rangeData.RangeMax;
                        NominalMin = rangeData.NominalMin;
                        NominalMax = rangeData.NominalMax;
                        // The config's HighWarningThreshold is carried in
                        // LowDangerWarningThreshold, which is the last MonitorRange argument
                        // below. HighDangerWarningThreshold is not set on this branch and is not
                        // read afterwards.
                        LowDangerWarningThreshold = rangeData.HighWarningThreshold;
                    }
                    else
                    {
                        // The three default initializers are overwritten, because _GetTempDefaults
                        // receives them as out parameters. Only RelativeToTempLimitOffset and
                        // DefaultLowDangerWarningThreshold, both 0, reach _GetTempLimits with
                        // their initial values.
                        float RelativeToTempLimitOffset = 0;
                        float DefaultLowTheAlarmValue = 85f;
                        float DefaultTtcTempValue = 95f;
                        float DefaultTempLimitValue = 105f;
                        float DefaultLowDangerWarningThreshold = 0;

                        _GetTempDefaults(TemperatureType, out DefaultLowTheAlarmValue, out DefaultTtcTempValue, out DefaultTempLimitValue);
                        _GetTempLimits(TemperatureType, DefaultLowDangerWarningThreshold,
                                       isRelative, RelativeToTempLimitOffset,
                                       DefaultLowTheAlarmValue, DefaultTtcTempValue,
                                       DefaultTempLimitValue,
                                       out RangeMin, out RangeMax,
                                       out NominalMin, out NominalMax,
                                       out LowDangerWarningThreshold, out HighDangerWarningThreshold);

                        // The computed values are packed into a UsageRangeData so the same
                        // validator that checks config values also checks the defaults.
                        UsageRangeData rangeDataFilled = new UsageRangeData();
                        rangeDataFilled.RangeMin = RangeMin;
                        rangeDataFilled.RangeMax = RangeMax;
                        rangeDataFilled.NominalMin = NominalMin;
                        rangeDataFilled.NominalMax = NominalMax;
                        rangeDataFilled.HighWarningThreshold = LowDangerWarningThreshold;
                        // Cleared so the log holds only this validation's text.
                        messageString = "";
                        // A failure is only logged; the computed range is still added below.
                        if (!TemperatureRangeDataIsValid(rangeDataFilled, isRelative, ref messageString))
                        {
                            // The zone number in the message is i, the item offset, not
                            // TemperatureType.
                            string errorMessage = string.Format("Error determining valid temperature range values for zone {0} - {1}",
                                                                i.ToString(),
                                                                messageString);
                            Exception exceptionThrown = new Exception(messageString);
                            ExceptionHandling.Log(EventLogEntryType.Error,
                                                  errorMessage,
                                                  exceptionThrown,
                                                  ExceptionHandling.DefaultAppName,
                                                  ExceptionHandling.DefaultFileName);
                        }
                    }
                    // RangeMin is passed again as the low warning threshold, and the value held in
                    // LowDangerWarningThreshold is the last argument. The upper bound passed is
                    // MEM4_TEMPERATURE_MONITOR, which matches the cut-off in the check above.
                    _AddRange((ItemId)(ItemId.RESERVED_MONITOR_TEMPERATURE_START + i),
                              new MonitorRange<float>(RangeMin,
                                                      RangeMax,
                                                      NominalMin,
                                                      NominalMax,
                                                      RangeMin,
                                                      LowDangerWarningThreshold),
                              ItemId.RESERVED_MONITOR_TEMPERATURE_START,
                              ItemId.MEM4_TEMPERATURE_MONITOR);
                }
            }

            // Codes 0 to 15 map to ascending values. For codes 0 to 14, each value is twice the
            // one three codes earlier: code 3 is 4.0 = 2 × 2.0, and code 10 is 20 = 2 × 10. Code
            // 15 is 80. These mappings are added once, after the loop.
            _AddRanxMapping(0, 2.0f);
            _AddRanxMapping(1, 2.5f);
            _AddRanxMapping(2, 3.33f);
            _AddRanxMapping(3, 4.0f);
            _AddRanxMapping(4, 5.0f);
            _AddRanxMapping(5, 6.67f);
            _AddRanxMapping(6, 8f);
            _AddRanxMapping(7, 10f);
            _AddRanxMapping(8, 13.33f);
            _AddRanxMapping(9, 16f);
            _AddRanxMapping(10, 20f);
            _AddRanxMapping(11, 26.67f);
            _AddRanxMapping(12, 32f);
            _AddRanxMapping(13, 40f);
            _AddRanxMapping(14, 53.33f);
            _AddRanxMapping(15, 80f);
        }

        /// <summary>
        /// Ensures range specifications make sense.
        /// Returns true if the input rangeData validly specifies four related temperatures.
        /// Returns false otherwise.
        /// </summary>
        private bool TemperatureRangeDataIsValid(UsageRangeData rangeData,
                                                 bool relative,
                                                 ref string messageString)
        {
            // Works in two stages. First, RangeMin and RangeMax must lie within the relative or
            // absolute limits from config, and failures there are appended to messageString.
            // Second, an else-if chain checks ordering; its first failure overwrites
            // messageString, which discards any limit text. A valid set satisfies RangeMin ≤
            // NominalMin ≤ NominalMax ≤ RangeMax, RangeMin ≤ RangeMax, and NominalMax ≤
            // HighWarningThreshold ≤ RangeMax. Equal values pass; for example, RangeMin 10 with
            // NominalMin 5 fails.
            bool isValid = true;

            // Ensure values stay within hard limits.
            if (relative)
            {
                if (rangeData.RangeMin < m_Config.DefaultTempMonitorRelativeHecetaRangeMin)
                {
                    isValid = false;
                    messageString += (string.Format("Range min ({0}) is less than range min limit ({1})",
                                                    rangeData.RangeMin.ToString(),
                                                    m_Config.DefaultTempMonitorRelativeHecetaRangeMin.ToString()));
                }
                if (rangeData.RangeMax > m_Config.DefaultTempMonitorRelativeHecetaRangeMax)
                {
                    isValid = false;
                    messageString += (string.Format("Range max ({0}) is greater than range max limit ({1})",
                                                    rangeData.RangeMax.ToString(),
                                                    m_Config.DefaultTempMonitorRelativeHecetaRangeMax.ToString()));
                }
            }
            else
            {
                if (rangeData.RangeMin < m_Config.DefaultTempMonitorAbsoluteHecetaRangeMin)
                {
                    isValid = false;
                    messageString += (string.Format("Range min ({0}) is less than range min limit ({1})",
                                                    rangeData.RangeMin.ToString(),
                                                    m_Config.DefaultTempMonitorAbsoluteHecetaRangeMin.ToString()));
                }
                if (rangeData.RangeMax > m_Config.DefaultTempMonitorAbsoluteHecetaRangeMax)
                {
                    isValid = false;
                    messageString += (string.Format("Range max ({0}) is greater than range max limit ({1})",
                                                    rangeData.RangeMax.ToString(),
                                                    m_Config.DefaultTempMonitorAbsoluteHecetaRangeMax.ToString()));
                }
            }
            // Ensure data forms a valid range from low to high.
            if (rangeData.RangeMin > rangeData.RangeMax ||
                rangeData.RangeMin > rangeData.NominalMin)
            {
                isValid = false;
                // Uses = rather than +=, so only this ordering error remains in the message.
                messageString = string.Format("Range min ({0}) not less than range max ({1}) and less than nominal min ({2})",
                                              rangeData.RangeMin.ToString(),
                                              rangeData.RangeMax.ToString(),
                                              rangeData.NominalMin.ToString());
            }
            else if (rangeData.NominalMin > rangeData.NominalMax)
            {
                isValid = false;
                messageString = string.Format("Range nominal min ({0}) not less than nominal max ({1})",
                                              rangeData.NominalMin.ToString(),
                                              rangeData.NominalMax.ToString());
            }
            else if (rangeData.NominalMax > rangeData.RangeMax)
            {
                isValid = false;
                messageString = string.Format("Range nominal max ({0}) not less than range max ({1})",
                                              rangeData.NominalMax.ToString(),
                                              rangeData.RangeMax.ToString());
            }
            else if (rangeData.HighWarningThreshold < rangeData.NominalMax ||
                     rangeData.HighWarningThreshold > rangeData.RangeMax)
            {
                isValid = false;
                messageString = string.Format("Range high warning ({0}) not greater than nominal max ({1}) and less than range max ({2})",
                                              rangeData.HighWarningThreshold.ToString(),
                                              rangeData.NominalMax.ToString(),
                                              rangeData.RangeMax.ToString());
            }
            return (isValid);
        }

        /// <summary>
        /// Identifies whether any parameters have been defined.
        /// If not, they will be calculated by SDK.
        /// </summary>
        private bool UsageRangeDataIsDefined(UsageRangeData rangeData)
        {
            // Returns true as soon as any of the five fields is nonzero. An all-zero
            // UsageRangeData, the value new UsageRangeData() gives, counts as not configured, so a
            // range that is zero in every field cannot be set through config.
            bool isDefined = false;
            if (!rangeData.RangeMin.Equals(0))
            {
                isDefined = true;
            }
            else if (!rangeData.RangeMax.Equals(0))
            {
                isDefined = true;
            }
            else if (!rangeData.NominalMin.Equals(0))
            {
                isDefined = true;
            }
            else if (!rangeData.NominalMax.Equals(0))
            {
                isDefined = true;
            }
            else if (!rangeData.HighWarningThreshold.Equals(0))
            {
                isDefined = true;
            }
            return (isDefined);
        }

        /// <summary>
        /// All three inserts use Add. A repeated code or a repeated range value throws
        /// ArgumentException, and an insert that already succeeded stays in place.
        /// </summary>
        private void _AddRanxMapping(byte ranx, float range)
        {
            RanxToRange.Add(ranx, range);
            RangeToRanx.Add(range, ranx);
            AllowedTempRanges.Add(range, range);
        }

        /// <summary>
        /// Returns the nominal voltage for an item id. The negative values for the NEG rails send
        /// _GetVoltageRanges into its mirrored branch. Any id not listed, even one inside the
        /// POS_12 to MEMORY span, throws.
        /// </summary>
        private static float _GetFloatTargetVoltage(ItemId id)
        {
            switch (id)
            {
                case ItemId.POS_12_VOLT_RAIL_MONITOR:
                    return 12.0f;

                case ItemId.NEG_12_VOLT_RAIL_MONITOR:
                    return -12.0f;

                case ItemId.POS_5_VOLT_RAIL_MONITOR:
                case ItemId.POS_5_VOLT_BACKUP_RAIL_MONITOR:
                    return 5.0f;

                case ItemId.NEG_5_VOLT_RAIL_MONITOR:
                    return -5.0f;

                case ItemId.POS_3_3_VOLT_RAIL_MONITOR:
                    return 3.3f;

                case ItemId.POS_2_5_VOLT_RAIL_MONITOR:
                    return 2.5f;

                case ItemId.POS_1_5_VOLT_RAIL_MONITOR:
                    return 1.5f;

                case ItemId.PROC1_VOLTAGE_MONITOR:
                case ItemId.PROC2_VOLTAGE_MONITOR:
                case ItemId.PROC3_VOLTAGE_MONITOR:
                case ItemId.PROC4_VOLTAGE_MONITOR:
                    return 1.1f;

                case ItemId.PSU_INPUT_VOLTAGE_MONITOR: // 12.0V
                    return 12.0f;

                case ItemId.MCH_VOLTAGE_MONITOR:
                    return 1.05f;

                case ItemId.STANDBY3_3_VOLTAGE_MONITOR:
                    return 3.3f;

                case ItemId.MEMORY_VOLTAGE_MONITOR:
                    return 1.5f;

                default:
                    throw new Exception("Invalid ItemId. Can't process Voltage defaults");
            }
        }

        /// <summary>
        /// The byte is returned unchanged, so results run 0 to 255 and no negative temperature can
        /// be produced.
        /// </summary>
        public static float ConvertTemperatureByteToFloat(byte temperature)
        {
            // The AcpiThermal driver was reporting back "no of degrees Celsius" and the underlying
            // temperature was being built with relative degrees Celsius already included.  This
            // conversion got double counted and the resulting conversion was then too high by 
            // what amounted to 60 degrees.  This change removes the now unnecessary conversion.
            return (temperature);
        }

        public static float ConvertByteToFloat(byte dutyCycle)
        {
            // Scales 0 to 255 onto 0 to 100 percent and rounds to a whole number using
            // Math.Round's default to-even rule. For example, 128 gives 50.196, which rounds to
            // 50; 255 gives 100.
            return (float)Math.Round(((double)dutyCycle / (double)255) * (double)100);
        }

        public static byte ConvertFloatToByte(float dutyCycle)
        {
            // Truncates rather than rounds. For example, 50 gives 127.5, which becomes 127, so
            // ConvertByteToFloat(128) = 50 maps back to 127, not 128.
            return (byte)(dutyCycle / 100f * 255f);
        }

        private void _GetVoltageRanges(byte i,
                                       out float rmin, out float rmax,
                                       out float nmin, out float nmax,
                                       out float wlow, out float whigh)
        {
            // The item is RESERVED_MONITOR_VOLT_START + i. It must lie between POS_12_VOLT_RAIL_MONITOR
            // and MEMORY_VOLTAGE_MONITOR, or ArgumentException is thrown.
            ItemId id = (ItemId)(ItemId.RESERVED_MONITOR_VOLT_START + i);
            if (id < ItemId.POS_12_VOLT_RAIL_MONITOR ||
                id > ItemId.MEMORY_VOLTAGE_MONITOR)
            {
                throw new ArgumentException("Unhandled voltage type");
            }
            float target = _GetFloatTargetVoltage(id);

            UsageRangeData rangeData = new UsageRangeData();
            bool rangeFromConfigIsDefined = false;
            // The voltage config list is indexed by usage minus one, as for temperatures. A config
            // range is used when any field is nonzero, with no validity check.
            if (i <= m_Config.ConfigUsageVoltageRangeList.Length)
            {
                rangeData = m_Config.ConfigUsageVoltageRangeList[i - 1];
                if (UsageRangeDataIsDefined(rangeData))
                {
                    rangeFromConfigIsDefined = true;
                }
            }
            if (rangeFromConfigIsDefined)
            {
                rmin = rangeData.RangeMin;
                rmax = rangeData.RangeMax;
                nmin = rangeData.NominalMin;
                nmax = rangeData.NominalMax;
                whigh = rangeData.HighWarningThreshold;
                // For config ranges, the low warning threshold is always the range minimum.
                wlow = rmin;
            }
            // Set bottom = top - threshold for warning or critical
            else if (target > 0)
            {
                if (id == ItemId.PROC1_VOLTAGE_MONITOR ||
                    id == ItemId.PROC2_VOLTAGE_MONITOR ||
                    id == ItemId.PROC3_VOLTAGE_MONITOR ||
                    id == ItemId.PROC4_VOLTAGE_MONITOR ||
                    id == ItemId.MCH_VOLTAGE_MONITOR)
                {
                    // Processor and MCH rails use config margins. For example, with a target of
                    // 1.1 and warning and critical margins of 0.05 each, the results are wlow =
                    // 1.1 − 0.11 = 0.99, nmin = 1.045 and nmax = 1.155. rmin is 1.1 − 0.33 = 0.77,
                    // rounded to 0.8, and rmax is 1.1 + 0.66 = 1.76, rounded to 1.8.
                    wlow = target - target * (m_Config.DefaultVoltageWarningMargin + m_Config.DefaultVoltageCriticalMargin);
                    nmin = target - target * m_Config.DefaultVoltageWarningMargin;
                    nmax = target + target * m_Config.DefaultVoltageWarningMargin;
                    whigh = target + target * m_Config.DefaultSiliconHighSideMargin;
                    rmin = (float)Math.Round((double)(target - target * (0.2f + m_Config.DefaultVoltageWarningMargin + m_Config.DefaultVoltageCriticalMargin)),
                                             1, MidpointRounding.ToEven);
                    rmax = (float)Math.Round((double)(target + target * (0.5f + m_Config.DefaultVoltageWarningMargin + m_Config.DefaultVoltageCriticalMargin)),
                                             1, MidpointRounding.ToEven);
                }
                else if (id == ItemId.MEMORY_VOLTAGE_MONITOR)
                {
                    // Memory voltage uses fixed values, ignoring both its 1.5 target and the
                    // config margins.
                    rmin = 1.4f;
                    nmin = wlow = 1.45f;
                    nmax = 1.7f;
                    whigh = 1.8f;
                    rmax = 1.9f;
                }
                else
                {
                    // Other positive rails get ±5% with no separate nominal band. For example, 12V
                    // gives 11.4 for rmin, wlow and nmin, and 12.6 for rmax, whigh and nmax.
                    rmin = wlow = nmin = target - target * 0.05f;
                    rmax = whigh = nmax = target + target * 0.05f;
                }
            }
            else
            {
                // For negative targets the signs are mirrored so that the minimum stays below the
                // maximum.
                if (id == ItemId.PROC1_VOLTAGE_MONITOR ||
                    id == ItemId.PROC2_VOLTAGE_MONITOR ||
                    id == ItemId.PROC3_VOLTAGE_MONITOR ||
                    id == ItemId.PROC4_VOLTAGE_MONITOR ||
                    id == ItemId.MCH_VOLTAGE_MONITOR)
                {
                    wlow = target + target * (m_Config.DefaultVoltageWarningMargin + m_Config.DefaultVoltageCriticalMargin);
                    nmin = target + target * m_Config.DefaultVoltageWarningMargin;
                    nmax = target - target * m_Config.DefaultVoltageWarningMargin;
                    whigh = target - target * m_Config.DefaultSiliconHighSideMargin;
                    rmin = (float)Math.Round((double)(target + target * (0.2f + m_Config.DefaultVoltageWarningMargin + m_Config.DefaultVoltageCriticalMargin)),
                                             1, MidpointRounding.ToEven);
                    rmax = (float)Math.Round((double)(target - target * (0.5f + m_Config.DefaultVoltageWarningMargin + m_Config.DefaultVoltageCriticalMargin)),
                                             1, MidpointRounding.ToEven);
                }
                else
                {
                    // For example, −12V gives −12.6 for rmin, wlow and nmin, and −11.4 for rmax,
                    // whigh and nmax.
                    rmin = wlow = nmin = target + target * 0.05f;
                    rmax = whigh = nmax = target - target * 0.05f;
                }
            }
        }

        /// <summary>
        /// Shared logic to disseminate voltage config.
        /// </summary>
        private void _SetVoltageInfo()
        {
            // Present usages whose item id falls outside POS_12 to MEMORY, or is not listed in
            // _GetFloatTargetVoltage, throw. Nothing here catches the exception, so it leaves the
            // constructor, and GetAcpiThermalInfo logs it and returns null.
            for (byte i = 1; i <= MAX_VOLTAGE_USAGES; i++)
            {
                float RangeMin;
                float RangeMax;
                float NominalMin;
                float NominalMax;
                float LowDangerWarningThreshold;
                float HighDangerWarningThreshold;

                // Only device index 0 is probed for each voltage usage.
                bool IsPresent = _IsDevicePresent(i, AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_VOLTAGE_DEVICES, 0);

                if (IsPresent)
                {
                    _GetVoltageRanges(i,
                                      out RangeMin, out RangeMax,
                                      out NominalMin, out NominalMax,
                                      out LowDangerWarningThreshold, out HighDangerWarningThreshold);
                    // RESERVED_MONITOR_VOLT_START..RESERVED_MONITOR_VOLT_END are the bounds passed to
                    // _AddRange for voltage items.
                    _AddRange((ItemId)(ItemId.RESERVED_MONITOR_VOLT_START + i),
                              new MonitorRange<float>(RangeMin, RangeMax,
                                                      NominalMin, NominalMax,
                                                      LowDangerWarningThreshold, HighDangerWarningThreshold),
                              ItemId.RESERVED_MONITOR_VOLT_START, ItemId.RESERVED_MONITOR_VOLT_END);
                }
            }
        }
    }
}
