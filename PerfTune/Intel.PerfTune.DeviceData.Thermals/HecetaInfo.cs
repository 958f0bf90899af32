#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Config;
using Intel.PerfTune.HardwareAbstraction.Properties;
using Intel.PerfTune.ServerUtilities.ProcessorDetails;
using Intel.Utilities;

using BiosAccessLib;
using Intel.PlatformDetection;
using SmbusAccessLib;

namespace Intel.PerfTune.DeviceData.Thermals
{
    /// <summary>
    /// Only one instance exists, held in TheHeceta; the device, SMBus, BIOS, address and vendor
    /// fields are static too, so the static conversion helpers can reach them without an instance
    /// argument.
    /// </summary>
    internal class HecetaInfo : BaseThermalInfo
    {
        #region Constants
        /// <summary>
        /// All register addresses, masks, counts and vendor ids share one byte-backed enum, so
        /// several names carry the same value: 0x40 is both RegisterAddressConfiguration and
        /// RegisterConfiguration, and 0x3B and 0x3C each appear under two zone-4 names. A switch on
        /// a Constants value matches by number, not by name, so names with equal values are
        /// interchangeable there.
        /// </summary>
        public enum Constants : byte
        {
            /// <summary>
            /// The three PWM counts bound the controller loop in _SetFanControllerInfo, which turns
            /// index 0 to 2 into controller number 1 to 3.
            /// </summary>
            MaxHecetaPwmCount = 3,        // Fan controllers 1 - 3
            /// <summary>
            /// Bounds the zone loop 1 to 4 and separates zones 1 to 3, whose register addresses are
            /// computed, from zone 4, whose addresses are fixed.
            /// </summary>
            MaxHecetaZones = 4,           // Temp monitors 1 - 4
            MaxPwmZoneAssociations = 3,   // The highest zone a Pwm can be associated with, (Zone4 is controlled by Pwm and ZONES 23)
            MaxFanTachometerCount = 4,    // 4 fans for up to 4 PWM controlled fans (not all fans/pwm controlled)
            MaxVoltageMonitors = 6,

            // BIOS access character offsets for read and write operations
            VoltageMonitorOffset_2_5V = 0x00,
            /// <summary>
            /// The six offsets 0 to 5 are exactly the loop values _SetVoltageInfo hands to
            /// _GetVoltageMonitorUsage; any other value makes that method throw.
            /// </summary>
            VoltageMonitorOffset_Vccp = 0x01,
            VoltageMonitorOffset_3_3V = 0x02,
            VoltageMonitorOffset_5_0V = 0x03,
            VoltageMonitorOffset_12_V = 0x04,
            VoltageMonitorOffset_Uncore = 0x05,

            // Locations here: http://download.smsc.com/appdocs/HUB_EVB/AppNote/AN09-003_Heceta_Application_Note_Rev._1.0.pdf
            RegisterAddressPwmConfiguration  = 0x5C,               // Configuration Select 5Ch (92d)
            RegisterAddressLowHighVoltage    = 0x44,               // Low/High Voltage Monitor limits 44h (68d)
            /// <summary>
            /// Zones 1 to 3 keep their low and high limits in adjacent register pairs two bytes
            /// apart, so _SetTempInfo reads the low byte at this base plus 2 × (zone − 1) and the
            /// high byte one address above it.
            /// </summary>
            RegisterAddressZone1LowHighTemp  = 0x4E,               // Low Temp Monitor 1 4Eh (78d) - High Temp Monitor 1 4Fh (79d)
            RegisterAddressZone4LowHighTemp  = 0x34,               // Low Temp Monitor 4 34h (52d) - High Temp Monitor 4 35h (53d)
            RegisterAddressZone4TempLimit    = 0x3B,               // Temp Limit Monitor 4 3Bh (59d)
            RegisterAddressZone4AbsTempLimit = 0x3d,               // Abs Temp Limit Monitor 4 3Dh (61d)
            RegisterAddressConfiguration     = 0x40,               // Configuration 40h (64d)
            RegisterAddressPwm1CurrentDutyCycle = 0x30,            // Current Duty Cycle register address PWM (OUT) 1 Current Duty Cycle (48d) 
            RegisterAddressPwm1MinDutyCycle  = 0x64,               // Minimum Duty Cycle register address PWM (OUT) 1 Minimum Duty Cycle (100d)
            RegisterAddressPwm1MaxDutyCycle  = 0x38,               // Maximum Duty Cycle register address PWM (OUT) 1 Maximum Duty Cycle (56d)
            /// <summary>
            /// The zone minimum, absolute and range registers of zones 1 to 3 each sit one byte
            /// apart, so zone n uses the base plus n − 1; zone 3, for example, reads 0x69, 0x6C and
            /// 0x61.
            /// </summary>
            RegisterAddressZone1MinTemp      = 0x67,               // Minimum Temperature Zone 1 67h (103d)
            RegisterAddressPeciMinTemp       = 0x3B,               // Minimum Temperature Zone 4 REPLACED by PECI 3Bh (59d)
            RegisterAddressZone1AbsTemp      = 0x6A,               // Absolute Maximum Temperature Zone 1 6Ah (106d)
            RegisterAddressPeciAbsTemp       = 0x3d,               // Absolute Maximum Temperature Zone 4 REPLACED by PECI 3dh (61d)
            /// <summary>
            /// Only the upper nibble of a range register is used: _SetTempInfo shifts it right by
            /// four and looks the result up in RanxToRange.
            /// </summary>
            RegisterAddressZone1TempRange    = 0x5F,               // Temperature Range Zone 1 5Fh (95d)
            RegisterAddressZone4TempRange    = 0x3c,               // Temperature Range Zone 4 3Ch (60d)
            RegisterAddressPeciTempRange     = 0x3c,               // Temperature Range Zone 4(REPLACED by PECI) 3Ch (60d)

            // Tachometer Base Register Address
            RegisterAddressFanTach1Lsb    = 0x28, // FAN-Tach 1 LSB Mask 28h (40d) and FAN-Tach 1 MSB Mask 29h (41d)

            // Temperature Monitor Reading Addresses
            RegisterAddressZone1CurrentTemp = 0x25,                      // Current temperature zone 1 25h (37d)
            NumTempMonitorsFromRegisterAddressZone1CurrentTemp = 3,
            RegisterAddressZone4CurrentTemp = 0x33, // Current temperature zone 4 (delegates to PECI) 33h (51d)

            // Voltage Monitor Reading Addresses
            RegisterAddressVoltage_2_5  = 0x20, // Voltage 2.5V at address 20h (32d)
            RegisterAddressVoltage_Vccp = 0x21, // Voltage Vccp at address 21h (33d)
            RegisterAddressVoltage_3_3  = 0x22, // Voltage 3.3V at address 22h (34d)
            RegisterAddressVoltage_5_0  = 0x23, // Voltage 5.0V at address 23h (35d)
            RegisterAddressVoltage_12   = 0x24, // Voltage 12.V at address 24h (36d)
            RegisterAddressVoltage_Uncore = 0x1E, //Voltage Uncore 1Eh (30d)

            // Miscellaneous Registers
            RegisterAddressVendorId = 0x3E,    // Vendor Identification 3Eh (62d)
            RegisterPeciConfiguration = 0x36,  // PECI Configuration 36h (54d)
            RegisterVersionStepping = 0x3F,    // Version and Stepping 3Fh (63d)
            RegisterConfiguration = 0x40,      // Configuration 40h (64d)
            RegisterMinOffMode = 0x62,
            PeciConfigurationReplaceBitMask = 0x10,
            PeciConfigurationReplaceMode = 0x10,

            /// <summary>
            /// 0xE8 keeps bits 7 to 5 and bit 3 of a PWM configuration byte; the same value is
            /// declared again as MaskPwmConfigZoneAlt, which is the name _SetFanControllerInfo
            /// uses.
            /// </summary>
            MaskPwmConfiguration    = 0b11101000, // Written values are found in "Configuration Select Register" as PWM Configuration register mask value
            PwmConfigurationZone0   = 0b00100000, // PWM is auto controlled by zone 0
            PwmConfigurationZone1   = 0b01000000, // PWM is auto controlled by zone 1
            PwmConfigurationZone2   = 0b10000000, // PWM is auto controlled by zone 2
            MaskZoneRANx            = 0b11110000, // Mask for getting RANx value out of zone configuration register "2Ah,33h"
            MaskReplaceEntireByte   = 0b11111111, // Mask used to replace entire byte
            MaskReplaceUpperNibble  = 0b11110000, // Mask used to replace upper nibble of byte
            MaskReplaceLowerNibble  = 0b00001111, // Mask used to replace lower nibble of byte
            VoltageByteMaximum      = 0b11111111, // Max value for voltage limit 255 (3.09V)
            VoltageByteNominal      = 0b11000000, // Identified value for nominal as 192 (2.33V)
            
            // Configuration select [5C/92d]
            MaskPwmConfigZoneAlt    = 0b11101000, // Mask for PWM and Zone Alt settings  [5C/92d]
            /// <summary>
            /// This mode value is zero, so a configuration byte whose kept bits are all clear,
            /// including the zero _SetFanControllerInfo substitutes after a failed read, counts as
            /// zone 1 control.
            /// </summary>
            PwmAutoControlledByZone1            = 0b00000000, // Auto controlled by zone 1  "000"
            PwmAutoControlledByZone2            = 0b00100000, // Auto controlled by zone 2  "001"
            PwmAutoControlledByZone3            = 0b01000000, // Auto controlled by zone 3  "010"
            /// <summary>
            /// Full-on, off, manual and the two alt-full values have no case in the zone switch, so
            /// a PWM in any of these modes falls to the default branch and is given its own zone.
            /// </summary>
            PwmOutputOnFull                     = 0b01100000, // PWM Output On Full (100% DC) Power - full speed (DC = 255)  "011"
            PwmOff                              = 0b10000000, // PWM Off (DC = 0)  "100"
            PwmAutoControlledByZones23          = 0b10100000, // PWM Auto controlled by Zones 2,3  "101"
            PwmAutoControlledByZones123         = 0b11000000, // PWM Auto controlled by Zones 1,2,3  "110"
            PwmManualControl                    = 0b11100000, // PWM Manual control (ext control) APPLICATION CANNOT USE THIS MODE Clock[27:25]  "111"
            /// <summary>
            /// Values with bit 3 set involve zone 4; after masking with 0xE8, a configuration byte
            /// of 0x0A becomes 0x08 and selects zone 4.
            /// </summary>
            PwmAutoControlledByZone4            = 0b00001000, // PWM controlled by zone 4 CLOCK[28] Override for PWM1
            PwmAutoControlledByZones1234        = 0b00101000, // PWM controlled by zone 1 and Zone 4 Settings CLOCK[28] specifies that zone 4 overrides PWM on or
            PwmAltFull1                         = 0b01001000, // PWM Alt. Full PWM1 on if PWM2 full on
            PwmAltFull2                         = 0b01101000, // PWM Alt. Full PWM2 on if PWM1 full on

            /// <summary>
            /// Each PWM owns one bit of the min/off register 0x62 (PWM1 bit 5, PWM2 bit 6, PWM3 bit
            /// 7); the mask picks the bit and the Min value sets it, while the Off values are all
            /// zero.
            /// </summary>
            Pwm1MinMode = 0b00100000,
            Pwm1OffMode = 0b00000000,
            Pwm1MinOffModeMask = 0b00100000,
            Pwm2MinMode = 0b01000000,
            Pwm2OffMode = 0b00000000,
            Pwm2MinOffModeMask = 0b01000000,
            Pwm3MinMode = 0b10000000,
            Pwm3OffMode = 0b00000000,
            Pwm3MinOffModeMask = 0b10000000,

            CpuZone = 0x04, // Zone used as CPU.
            LegacyCpuZone = 0x01, // Zone used as CPU on Petro "Classic".
            LockedBit = 0x02,

            /// <summary>
            /// Compared with the byte read from register 0x3E in _SetHecetaStateInfo; any other
            /// value leaves the vendor as UNKNOWN.
            /// </summary>
            VendorIdentifierSmsc = 0x5c,
            VendorIdentifierNational = 0x01,
            VendorIdentifierOnSemi = 0x41,
            VendorIdentifierAndigilog = 0x61,

            TempUsageCpuCore = 0x01,
            TempUsageCpuDie = 0x02,
        }

        /// <summary>
        /// UNKNOWN is the zero value, which is also what the static TheHecetaVendor field holds
        /// until _SetHecetaStateInfo assigns it.
        /// </summary>
        public enum HecetaVendor
        {
            UNKNOWN = 0,
            SMSC = 1,
            NATIONAL = 2,
            ONSEMI = 3,
            ANDIGILOG = 4,
        }

        /// <summary>
        /// The min/off mode bits of register 62h: a set bit keeps the fan of PWM 1, 2 or 3 at its
        /// minimum duty cycle below the zone's minimum temperature, a clear bit lets it stop.
        /// </summary>
        public enum HecetaMinDutyCycleMode : byte
        {
            FAN2_MINIMUM_DUTY_CYCLE_MASK = 0x20,
            FAN2_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM = 0x20,
            FAN3_MINIMUM_DUTY_CYCLE_MASK = 0x40,
            FAN3_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM = 0x40,
            FAN4_MINIMUM_DUTY_CYCLE_MASK = 0x80,
            FAN4_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM = 0x80,
        }

        /// <summary>
        /// PWM numbers start at 1 and are the keys of the fan controller dictionaries and the
        /// offsets added to FANCONTROLLER_00_OFFMODE.
        /// </summary>
        public const byte Pwm1 = 1;
        public const byte Pwm2 = 2;
        public const byte Pwm3 = 3;
        /// <summary>
        /// ConvertFanTachDataToRPM divides this 60,000,000 by count × FanTachPeriod and then by
        /// FanTachPulses; a count of 1000 gives 60,000,000 / 11,111 / 2 ≈ 2700 RPM.
        /// </summary>
        public const int NumMicrosecondsPerSecond = 60000000;
        public const double FanTachPeriod = 11.111; // uS * Pulses/Rev * (Tach Counts Min/ 1 000 000)
        public const int FanTachPulses = 2; // seems to be a normal number of pulses

        /// <summary>
        /// An absolute temperature limit byte equal to 0x80 means the all-on limit is off;
        /// _SetTempInfo then skips the absolute-limit adjustments and adds no all-on item for that
        /// zone.
        /// </summary>
        private const byte AllOnDisabled = 0x80;

        // BIOS setting devices used for the voltage targets
        private const byte BiosDeviceCpuVoltage = 2;
        /// <summary>
        /// Device numbers passed to GetBiosSettingDevice: 2 supplies the processor voltage target,
        /// while 17 and then 4 decide whether voltage offset 0 is reported as the IOH or the MCH
        /// monitor.
        /// </summary>
        private const byte BiosDevice2_5V = 4;
        private const byte BiosDeviceGlvio18 = 17;

        #endregion

        #region Member Declarations
        /// <summary>
        /// Set by the constructor before the refresh runs and cleared by GetHecetaInfo when
        /// construction fails, so a non-null value is an instance that got through _RefreshInfo.
        /// </summary>
        public static HecetaInfo TheHeceta;
        private static HecetaThermalDevice TheHecetaThermalDevice;
        /// <summary>
        /// Kept as null when its construction throws; the constructor does not stop on that, unlike
        /// a missing thermal device or SMBus object.
        /// </summary>
        private static BiosTableAccess TheBiosTables;
        private static SmbusControlClass TheSmbusDevice;
        /// <summary>
        /// Filled from the thermal device at the start of each _RefreshInfo and passed to every
        /// SMBus read and write in this class.
        /// </summary>
        public static byte TheHecetaSmbusAddress;
        public static HecetaVendor TheHecetaVendor;

        /// <summary>
        /// PWM number to the temperature usage bytes of the zones that drive it; zones with no
        /// reported usage are left out, so an array can be empty.
        /// </summary>
        public readonly IDictionary<byte, byte[]> MappingFanControllerToTempUsages = new Dictionary<byte, byte[]>();
        /// <summary>
        /// PWM number to its masked configuration byte; when the byte names no known zone mode, the
        /// PWM's own single-zone mode is stored instead.
        /// </summary>
        public readonly IDictionary<byte, byte> MappingFanControllerToAutoModeSetting = new Dictionary<byte, byte>();
        /// <summary>
        /// Fan usage byte to tachometer index 1 to 4, filled in tachometer order by
        /// _SetFanSpeedInfo.
        /// </summary>
        public readonly IDictionary<byte, byte> MappingFanUsageToFanIndex = new Dictionary<byte, byte>();

        /// <summary>
        /// The two maps are inverses over the 16 RANx codes; a span of 20.0 maps to code 10 and
        /// back. Both use Add, so each code and each span appears once.
        /// </summary>
        public readonly IDictionary<byte, float> RanxToRange = new Dictionary<byte, float>();
        public readonly IDictionary<float, byte> RangeToRanx = new Dictionary<float, byte>();
        /// <summary>
        /// The key and the value are the same span, so the sorted list is effectively an ordered
        /// set of the 16 allowed spans.
        /// </summary>
        public readonly SortedList<float, float> AllowedTempRanges = new SortedList<float, float>();
        /// <summary>
        /// Keyed by a float code: 0.0 for duty cycle control and 1.0 for temperature control.
        /// </summary>
        public readonly SortedList<float, ThermalControlMode> AllowedOperatingModes = new SortedList<float, ThermalControlMode>();
        /// <summary>
        /// Keyed by FANCONTROLLER_00_OFFMODE plus the PWM number; a list holding only false means
        /// the fan may not be switched off.
        /// </summary>
        public readonly SortedList<ItemId, List<bool>> AllowedOffModes = new SortedList<ItemId, List<bool>>();

        /// <summary>
        /// Filled together for every zone the thermal device reports as supported, so each holds
        /// the same pairs in opposite directions.
        /// </summary>
        public readonly IDictionary<byte, byte> MappingTempUsageToZoneIndex = new Dictionary<byte, byte>();
        public readonly IDictionary<byte, byte> MappingZoneIndexToTempUsage = new Dictionary<byte, byte>();

        /// <summary>
        /// Set only to true, by _SetHecetaStateInfo; they steer which zone is treated as the CPU
        /// zone and whether temperature bytes are read relative to the sensor base.
        /// </summary>
        public bool PeciSupportedAndEnabled = false;
        public bool PeciReplaceMode = false;

        public readonly IDictionary<ItemId, bool> RelativeTemperatureItems = new Dictionary<ItemId, bool>(); // True if relative false if absolute

        #endregion

        

        #region Public Methods

        /// <summary>
        /// Creates the instance on the first call and afterwards returns the existing one, ignoring
        /// both arguments; any exception from construction is logged and turns into a null result.
        /// </summary>
        public static HecetaInfo GetHecetaInfo(ManualTuneConfig config, HecetaThermalDevice heceta_device)
        {
            if (HecetaInfo.TheHeceta == null)
            {
                try
                {
                    HecetaInfo.TheHeceta = new HecetaInfo(config, heceta_device);
                }
                catch (Exception e)
                {
                    // The exception is logged rather than rethrown, so callers must check the
                    // result for null.
                    ExceptionHandling.Log(EventLogEntryType.Error,
                                "Issues detected during Heceta Initialization",
                                e,
                                ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);

                    // The constructor assigns TheHeceta before it refreshes, so a refresh that
                    // throws would otherwise leave an unfinished instance in the static field;
                    // clearing it lets the next call construct again.
                    HecetaInfo.TheHeceta = null;
                }
            }

            return HecetaInfo.TheHeceta;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Throws InvalidOperationException when an instance already exists, which is why
        /// GetHecetaInfo only calls it while TheHeceta is null.
        /// </summary>
        private HecetaInfo(ManualTuneConfig config, HecetaThermalDevice heceta_device)
        {
            if (HecetaInfo.TheHeceta != null)
            {
                throw new InvalidOperationException("Cannot instantiate multiple instance of QstInfo.");
            }

            HecetaInfo.TheHecetaThermalDevice = heceta_device;

            // Failures creating the SMBus and BIOS objects are turned into null here; only the
            // null checks below decide whether construction stops.
            try
            {
                HecetaInfo.TheSmbusDevice = new SmbusControlClass();
            }
            catch
            {
                HecetaInfo.TheSmbusDevice = null;
            }

            try
            {
                HecetaInfo.TheBiosTables = new BiosTableAccessClass();
            }
            catch
            {
                HecetaInfo.TheBiosTables = null;
            }

            // DeviceNotPresentException is thrown for a missing thermal device or SMBus;
            // GetHecetaInfo catches it like any other exception.
            if (HecetaInfo.TheHecetaThermalDevice == null)
            {
                throw new DeviceNotPresentException("Heceta is not available");
            }

            if (HecetaInfo.TheSmbusDevice == null)
            {
                throw new DeviceNotPresentException("SMBus(Heceta) is not available");
            }

            // A null config is replaced by a new ManualTuneConfig(false), so the refresh steps can
            // read m_Config without null checks.
            if (config == null)
            {
                this.m_Config = new ManualTuneConfig(false);
            }
            else
            {
                this.m_Config = config;
            }

            // Must come before _RefreshInfo: ConvertTemperatureByteToFloat, called during the
            // refresh, reads PeciSupportedAndEnabled through TheHeceta.
            HecetaInfo.TheHeceta = this;
            _RefreshInfo();
        }

        #endregion Constructor

        #region Refresh Methods

        /// <summary>
        /// Clears the tables it can rebuild, probes the chip, then runs the five setup steps in
        /// order under m_Lock; any failure surfaces as DeviceNotPresentException carrying the SMBus
        /// address.
        /// </summary>
        private void _RefreshInfo()
        {
            lock (m_Lock)
            {
                // Only these five tables are cleared; the zone maps, RANx tables, off modes,
                // operating modes and relative flags are filled with Add and are not emptied here.
                this.Ranges.Clear();

                this.MappingFanControllerToFans.Clear();
                this.MappingFanControllerToTempUsages.Clear();
                this.MappingFanUsageToFanIndex.Clear();

                this.IsWritable.Clear();
                this.RebootRequired.Clear();

                byte dummy0;
                // The address is read before the probe because every SMBus call, including the
                // probe, needs it.
                TheHecetaThermalDevice.GetSmbusAddress(out TheHecetaSmbusAddress);

                try
                {
                    // The value read is discarded; the read only proves a device answers at the
                    // address, and a failure is reported with the address in hex, for example 0x2E
                    // as "2E".
                    TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)Constants.RegisterConfiguration, out dummy0);
                }
                catch(Exception e)
                {
                    throw new DeviceNotPresentException("The Heceta device cannot be found at the reported address: " + TheHecetaSmbusAddress.ToString("X2"), e);
                }

                // The order matters: the state step sets the PECI flags and vendor, the fan
                // controller step fills the maps the fan speed step prunes, and the temperature
                // and voltage steps rely on the flags and vendor.
                try
                {
                    _SetHecetaStateInfo();
                    _SetFanControllerInfo();
                    _SetFanSpeedInfo();
                    _SetTempInfo();
                    _SetVoltageInfo();
                }
                catch (Exception e)
                {
                    // This also wraps the DeviceNotPresentException a locked configuration raises,
                    // so that cause is found in the inner exception.
                    throw new DeviceNotPresentException("Failed to initialize Heceta information: " + TheHecetaSmbusAddress.ToString("X2"), e);
                }
            }
        }

        /// <summary>
        /// Set the status for a Fan controller to on (e.g. non-control only mode)
        /// </summary>
        /// <param name="i">Index identifying the Fan Controller to turn on.</param>
        /// <remarks>
        /// Possible future enhancements of this method may provide more fine-grain control over exactly
        /// what is "on" (e.g. associated Temperature Monitors for each Fan Controller).
        /// Note that this method, once implemented, would subsume some of the functionality that's
        /// currently in the _SetTempInfo method (i.e. choosing which Temp Monitors are "active").
        /// </remarks>
        private void _EnableFanController(byte i)
        {
            // Three duty cycle items (manual, min and max) are handed to the two-argument overload
            // with the controller number.
            List<ItemId> allNominalTempIds = new List<ItemId>(4);  // Using list as we need to modify the contents of the list

            allNominalTempIds.Add(ItemId.FANCONTROLLER_00_DC_MANUAL);       // initialize them as the user may access them later
            allNominalTempIds.Add(ItemId.FANCONTROLLER_00_DC_MIN);
            allNominalTempIds.Add(ItemId.FANCONTROLLER_00_DC_MAX);

            _EnableFanController(i, allNominalTempIds);

            // The key for PWM 3 is FANCONTROLLER_00_OFFMODE + 3. IsWritable and RebootRequired are
            // cleared at the start of _RefreshInfo and Add throws on a repeated key, so each PWM
            // can be enabled only once per refresh.
            this.IsWritable.Add(ItemId.FANCONTROLLER_00_OFFMODE + i, true);
            this.RebootRequired.Add(ItemId.FANCONTROLLER_00_OFFMODE + i, false);
        }

        /// <summary>
        /// Returns true for every index, so in _SetFanSpeedInfo only an exception from
        /// GetFanTachUsage marks a tachometer as missing.
        /// </summary>
        private bool _IsFanPresent(byte fan_index)
        {
            return true;
        }

        /// <summary>
        /// Rejects a locked chip, builds the zone-to-usage maps, then for each PWM the thermal
        /// device reports records its fans, its control mode and driving zones, the usages of those
        /// zones and its allowed off modes. Zone and PECI data must already be in place, which is
        /// why _SetHecetaStateInfo runs first.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void _SetFanControllerInfo()
        {
            // check for locked configuration
            {
                byte byteAtRegister;
                TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)Constants.RegisterConfiguration, out byteAtRegister);

                // Bit 1 of configuration register 0x40 is the lock: a byte of 0x03 gives 0x03 &
                // 0x02 = 2 and stops initialisation, while 0x01 passes.
                if ((byteAtRegister & (byte)Constants.LockedBit) != 0)
                {
                    throw new DeviceNotPresentException("The Heceta device is locked via the configuration register!  This precludes the application from using the Heceta");
                }
            }

            // initialize TempUsages
            for (byte i = 1; i <= (byte)Constants.MaxHecetaZones; ++i)
            {
                byte tempUsage;
                int isSupported;
                // The thermal device, not the chip registers, decides which zones exist and which
                // usage byte each has.
                TheHecetaThermalDevice.GetTempUsage(i, out isSupported, out tempUsage);

                if (isSupported != 0)
                {
                    // Add throws when two supported zones report the same usage, and _RefreshInfo
                    // turns that into DeviceNotPresentException.
                    this.MappingTempUsageToZoneIndex.Add(tempUsage, i);
                    this.MappingZoneIndexToTempUsage.Add(i, tempUsage);
                }
            }

            // initialize FanControllers
            for (byte i = 0; i < (byte)Constants.MaxHecetaPwmCount; ++i)
            {
                // The loop index i (0 to 2) also serves as the offset from the PWM configuration
                // register base below.
                byte fanController = (byte)(i + 1);
                int isSupported = 0;
                bool bad = false;
                Array fan = null;
                try
                {
                    // A zero isSupported or an exception from GetPwmInfo both make the PWM count
                    // as absent, and nothing is recorded for it.
                    TheHecetaThermalDevice.GetPwmInfo(fanController, out isSupported, out fan);
                    bad = (isSupported == 0);
                }
                catch
                {
                    bad = true;
                    fan = null;
                }

                if (!bad && fan != null)
                {
                    _EnableFanController(fanController);

                    // The fan list comes back as an untyped Array and is copied into a byte array
                    // of the same length; a non-byte element would make CopyTo throw.
                    byte[] fans = new byte[fan.Length];

                    fan.CopyTo(fans, 0);

                    this.MappingFanControllerToFans.Add(fanController, fans);

                    byte configAddress = (byte)Constants.RegisterAddressPwmConfiguration;
                    byte pwmConfigByte;
                    try
                    {
                        // The configuration registers are consecutive: PWM1 reads 0x5C, PWM2 0x5D
                        // and PWM3 0x5E.
                        TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)(configAddress + i), out pwmConfigByte);
                    }
                    catch
                    {
                        // A failed read counts as 0, which after masking is
                        // PwmAutoControlledByZone1, so the PWM is treated as zone 1 driven.
                        pwmConfigByte = 0;
                    }

                    List<byte> zoneList = new List<byte>((byte)Constants.MaxHecetaZones);

                    List<byte> tempUsageList = new List<byte>((byte)Constants.MaxHecetaZones);
                    // Only the mode bits survive: a byte of 0xB2 masks to 0xA0, which is
                    // PwmAutoControlledByZones23, so the PWM is driven by zones 2 and 3.
                    byte pwmConfigMasked = (byte)(pwmConfigByte & (byte)Constants.MaskPwmConfigZoneAlt);

                    // The masked byte is stored first, and the default branch below overwrites it
                    // when the mode is not one of the zone modes.
                    this.MappingFanControllerToAutoModeSetting.Add(fanController, pwmConfigMasked);

                    // Each zone mode expands to its zone numbers 1 to 4; the multi-zone modes list
                    // every zone they combine.
                    switch ((Constants)pwmConfigMasked)
                    {
                        case Constants.PwmAutoControlledByZone1:
                            {
                                zoneList.Add((byte)1);
                                break;
                            }
                        case Constants.PwmAutoControlledByZone2:
                            {
                                zoneList.Add((byte)2);
                                break;
                            }
                        case Constants.PwmAutoControlledByZone3:
                            {
                                zoneList.Add((byte)3);
                                break;
                            }
                        case Constants.PwmAutoControlledByZone4:
                            {
                                zoneList.Add((byte)4);
                                break;
                            }
                        case Constants.PwmAutoControlledByZones123:
                            {
                                zoneList.Add((byte)1);
                                zoneList.Add((byte)2);
                                zoneList.Add((byte)3);
                                break;
                            }
                        case Constants.PwmAutoControlledByZones1234:
                            {
                                zoneList.Add((byte)1);
                                zoneList.Add((byte)2);
                                zoneList.Add((byte)3);
                                zoneList.Add((byte)4);
                                break;
                            }
                        case Constants.PwmAutoControlledByZones23:
                            {
                                zoneList.Add((byte)2);
                                zoneList.Add((byte)3);
                                break;
                            }
                        default:
                            {
                                // A PWM in full-on, off, manual or alt-full mode is treated as
                                // driven by its own zone (PWM n by zone n), and its stored auto
                                // mode is replaced with that single-zone mode.
                                switch (fanController)
                                {
                                    case Pwm1:
                                        zoneList.Add((byte)1);
                                        this.MappingFanControllerToAutoModeSetting[fanController] = (byte)Constants.PwmAutoControlledByZone1;
                                        break;
                                    case Pwm2:
                                        zoneList.Add((byte)2);
                                        this.MappingFanControllerToAutoModeSetting[fanController] = (byte)Constants.PwmAutoControlledByZone2;
                                        break;
                                    case Pwm3:
                                        zoneList.Add((byte)3);
                                        this.MappingFanControllerToAutoModeSetting[fanController] = (byte)Constants.PwmAutoControlledByZone3;
                                        break;
                                    default:
                                        throw new Exception("Attemption to map an unknown Fan Controller!");
                                }
                                break;
                            }
                    }

                    // Zones the thermal device does not report as supported are skipped, so a PWM
                    // on zones 1, 2 and 3 with zone 2 unsupported gets the usages of zones 1 and 3
                    // only.
                    foreach(byte zone in zoneList)
                    {
                        if (this.MappingZoneIndexToTempUsage.ContainsKey(zone))
                        {
                            tempUsageList.Add(this.MappingZoneIndexToTempUsage[zone]);
                        }
                    }

                    byte[] temp_usages = new byte[tempUsageList.Count];
                    tempUsageList.CopyTo(temp_usages);
                    this.MappingFanControllerToTempUsages.Add(fanController, temp_usages);

                    // A fan driven by zone 1 in PECI replace mode, or by zone 4, is never allowed to be off;
                    // it is kept at its minimum duty cycle instead.
                    if (PeciSupportedAndEnabled && PeciReplaceMode && zoneList.Contains((byte)1) || zoneList.Contains((byte)4))
                    {
                        // A single-entry list holding false means callers may only choose the
                        // non-off mode for this controller.
                        List<bool> offModes = new List<bool>();
                        offModes.Add(false);
                        this.AllowedOffModes.Add(ItemId.FANCONTROLLER_00_OFFMODE + fanController, offModes);
                        switch (fanController)
                        {
                            // Keep the fan at minimum duty cycle instead of off.
                            case Pwm1:
                                {
                                    // The mask and value are both 0x20, so only bit 5 of register
                                    // 0x62 is set for PWM1; the same pattern uses 0x40 for PWM2
                                    // and 0x80 for PWM3.
                                    TheSmbusDevice.ByteReadModifyWrite(TheHecetaSmbusAddress,
                                                                       (byte)Constants.RegisterMinOffMode,
                                                                       (byte)Constants.Pwm1MinOffModeMask,
                                                                       (byte)Constants.Pwm1MinMode);
                                    break;
                                }
                            case Pwm2:
                                {
                                    TheSmbusDevice.ByteReadModifyWrite(TheHecetaSmbusAddress,
                                                                       (byte)Constants.RegisterMinOffMode,
                                                                       (byte)Constants.Pwm2MinOffModeMask,
                                                                       (byte)Constants.Pwm2MinMode);
                                    break;
                                }
                            case Pwm3:
                                {
                                    TheSmbusDevice.ByteReadModifyWrite(TheHecetaSmbusAddress,
                                                                       (byte)Constants.RegisterMinOffMode,
                                                                       (byte)Constants.Pwm3MinOffModeMask,
                                                                       (byte)Constants.Pwm3MinMode);
                                    break;
                                }
                            default:
                                {
                                    throw new System.Exception("Unsupported Fan Controller attempting OffMode initialization.");
                                }
                        }
                    }
                    else
                    {
                        // Both off-mode choices are offered, true first, and register 0x62 is left
                        // as the chip has it.
                        List<bool> offModes = new List<bool>();
                        offModes.Add(true);
                        offModes.Add(false);
                        this.AllowedOffModes.Add(ItemId.FANCONTROLLER_00_OFFMODE + fanController, offModes);
                    }
                }
            }

            // The thermal mode item is marked writable without reboot, and two operating modes are
            // offered in float-key order: 0.0 for duty cycle and 1.0 for temperature control.
            this.RebootRequired.Add(ItemId.THERMAL_MODE, false);
            this.IsWritable.Add(ItemId.THERMAL_MODE, true);

            // supported operating modes
            this.AllowedOperatingModes.Add(0.0F, ThermalControlMode.DutyCycle);
            this.AllowedOperatingModes.Add(1.0F, ThermalControlMode.HecetaTemperature);
        }

        /// <summary>
        /// For each of the four tachometers that reports a usage, adds a 0-to-max fan speed range
        /// and maps the usage to the tachometer index. A tachometer whose lookup throws instead
        /// prunes the fan controller arrays down to usages already mapped by earlier tachometers.
        /// </summary>
        private void _SetFanSpeedInfo()
        {
            // fans
            byte tempFanUsage = 0;
            // Tachometers are numbered 1 to 4. The usage reported for tach i becomes the offset
            // from RESERVED_MONITOR_FAN_SPEED_START for its range item.
            for (byte i = 1; i <= (byte)Constants.MaxFanTachometerCount; ++i)
            {
                bool fanLookupSuccess = true;

                try
                {
                    // GetFanTachUsage writes into tempFanUsage, which is declared outside the
                    // loop, so a failed call leaves the previous tachometer's value in it.
                    TheHecetaThermalDevice.GetFanTachUsage(i, out tempFanUsage);
                    fanLookupSuccess = _IsFanPresent(i);
                }
                catch
                {
                    fanLookupSuccess = false;
                }

                if (fanLookupSuccess)
                {
                    FanUsages fan_usage = (FanUsages)tempFanUsage;

                    ushort max_fan_speed;

                    // A per-usage maximum from config is used only when the key exists and holds a
                    // value; otherwise DefaultFanSpeedMax applies.
                    if (this.m_Config.MaxFanSpeeds.ContainsKey(fan_usage) && this.m_Config.MaxFanSpeeds[fan_usage].HasValue)
                    {
                        max_fan_speed = this.m_Config.MaxFanSpeeds[fan_usage].Value;
                    }
                    else
                    {
                        max_fan_speed = this.m_Config.DefaultFanSpeedMax;
                    }

                    // The item id is the range start plus the usage byte, so usage 3 becomes
                    // RESERVED_MONITOR_FAN_SPEED_START + 3; the last two arguments are the id
                    // bounds given to _AddRange.
                    _AddRange((ItemId)(ItemId.RESERVED_MONITOR_FAN_SPEED_START + tempFanUsage), new MonitorRange<ushort>(0, max_fan_speed), ItemId.RESERVED_MONITOR_FAN_SPEED_START, ItemId.RESERVED_MONITOR_FAN_SPEED_END);

                    // map the fan to index
                    this.MappingFanUsageToFanIndex.Add(tempFanUsage, i);
                }
                else
                {
                    // delete the fan controller from the config
                    List<byte> keysToDelete = new List<byte>();

                    // The keys are copied, since a controller's array is replaced inside the loop.
                    foreach (byte key in new List<byte>(this.MappingFanControllerToFans.Keys))
                    {
                        // For example, if tachometer 2 fails after tachometer 1 mapped usage 5, a
                        // controller with fans {5, 6} is cut down to {5}.
                        byte[] val = this.MappingFanControllerToFans[key];
                        List<byte> newVals = new List<byte>();

                        foreach (byte v in val)
                        {
                            // A fan usage that is not in MappingFanUsageToFanIndex (yet) is
                            // dropped from the controller.
                            if (MappingFanUsageToFanIndex.ContainsKey(v) && _IsFanPresent(MappingFanUsageToFanIndex[v]))
                            {
                                newVals.Add(v);
                            }
                        }

                        // A controller left with no matching usages keeps its old array in
                        // MappingFanControllerToFans and its key goes into keysToDelete.
                        if (newVals.Count > 0)
                        {
                            val = new byte[newVals.Count];

                            newVals.CopyTo(val);

                            this.MappingFanControllerToFans[key] = val;
                        }
                        else
                        {
                            keysToDelete.Add(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the 16-entry RANx table, then for every supported zone works out rmin, nmin, nmax,
        /// hwt and rmax, either from valid configured values or from the zone's limit registers,
        /// and adds temperature items keyed by the zone's usage byte. CPU zones under PECI read
        /// temperatures relative to ProcessorDetails.TemperatureSensorBase.
        /// </summary>
        private void _SetTempInfo()
        {
            // Every 4-bit code from 0 to 15 is mapped, so the shifted range register lookup below
            // always finds its key.
            _AddRanxMapping(0, 2.0f);
            _AddRanxMapping(1, 2.5f);
            _AddRanxMapping(2, 3.33f);
            _AddRanxMapping(3, 4.0f);

            _AddRanxMapping(4, 5.0f);
            _AddRanxMapping(5, 6.67f);
            _AddRanxMapping(6, 8.0f);
            _AddRanxMapping(7, 10.0f);

            _AddRanxMapping(8, 13.33f);
            _AddRanxMapping(9, 16.0f);
            _AddRanxMapping(10, 20.0f);
            _AddRanxMapping(11, 26.67f);

            _AddRanxMapping(12, 32.0f);
            _AddRanxMapping(13, 40.0f);
            _AddRanxMapping(14, 53.33f);
            _AddRanxMapping(15, 80.0f);

            // update temp info
            for (byte i = 1; i <= 4; ++i)
            {
                // Defaults that GetTempUsage overwrites; peciInUse starts false for every zone and
                // becomes true only when the absolute limit is enabled.
                byte tempUsage = 0x00;
                int isSupported = 0x00;
                bool peciInUse = false;

                // The same zone query that _SetFanControllerInfo made; both loops cover zones 1 to
                // 4.
                TheHecetaThermalDevice.GetTempUsage(i, out isSupported, out tempUsage);

                if (isSupported != 0)
                {
                    float rmin, rmax, nmin, nmax, hwt;
                    string errorMessageString = "";
                    bool isCpu = false;
                    {
                        // Usages 1 and 2 are CPU zones only with PECI enabled: zone 1 in replace
                        // mode or zone 4 otherwise. Usage 1 on zone 2 is not a CPU zone even with
                        // PECI on.
                        if (tempUsage == 1 || tempUsage == 2)
                        {   // TEMP_USAGE_CPUCOREMONITOR1/2
                            if (PeciSupportedAndEnabled)
                            {
                                if (PeciReplaceMode && i == 1)
                                {
                                    isCpu = true;
                                }
                                else if (!PeciReplaceMode && i == 4)
                                {
                                    isCpu = true;
                                }
                            }
                        }

                        // Use the configured zone ranges when they are defined and valid
                        ZoneTemperatureRangeData registryZoneTemperatureRangeData = default(ZoneTemperatureRangeData);
                        bool zoneExists = false;
                        // Zone i uses config entry i − 1, and only when the list is long enough,
                        // some field is non-zero and the values pass the range checks for this
                        // zone's CPU status.
                        if (i <= m_Config.ConfigZoneTemperatureRangeList.Length)
                        {
                            registryZoneTemperatureRangeData = m_Config.ConfigZoneTemperatureRangeList[i - 1];
                            if (ZoneRangeDataIsDefined(registryZoneTemperatureRangeData) == true && TemperatureRangeDataIsValid(registryZoneTemperatureRangeData, isCpu, out errorMessageString))
                            {
                                zoneExists = true;
                            }
                        }

                        // Configured values are taken as they are, without register reads;
                        // peciInUse stays false, so such a zone gets no all-on item.
                        if (zoneExists == true)
                        {
                            hwt = (float)registryZoneTemperatureRangeData.HighWarningThreshold;
                            rmax = (float)registryZoneTemperatureRangeData.RangeMax;
                            nmin = (float)registryZoneTemperatureRangeData.NominalMin;
                            nmax = (float)registryZoneTemperatureRangeData.NominalMax;
                            rmin = (float)registryZoneTemperatureRangeData.RangeMin;
                        }
                        else
                        {
                            byte lowHighTempRegisterAddress;
                            byte minTempRegisterAddress;
                            byte absoluteTempRegisterAddress;
                            byte registerAddressZoneTempRange;

                            // Zones 1 to 3 use evenly spaced registers. Zone 2, for example, uses
                            // low/high 0x50/0x51, minimum temp 0x68, absolute temp 0x6B and range
                            // 0x60. Zone 4 uses its own fixed addresses.
                            if (i < (byte)Constants.MaxHecetaZones)
                            {
                                // avoid craziness- micro-optimization
                                // addresses as formulae.  If these ever change these
                                // calculations will be wrong and will need to be changed
                                lowHighTempRegisterAddress =
                                    (byte)((byte)Constants.RegisterAddressZone1LowHighTemp + (byte)((i - 1) * 2));
                                // Computed only for zones 1 to 3; zone 4 takes the fixed addresses
                                // in the else branch.
                                minTempRegisterAddress =
                                    (byte)((byte)Constants.RegisterAddressZone1MinTemp + (byte)(i - 1));
                                absoluteTempRegisterAddress =
                                    (byte)((byte)Constants.RegisterAddressZone1AbsTemp + (byte)(i - 1));
                                registerAddressZoneTempRange = (byte)((byte)Constants.RegisterAddressZone1TempRange + (byte)(i - 1));
                            }
                            else
                            {
                                // Zone 4 reads its limit, absolute limit and range from 0x3B, 0x3D
                                // and 0x3C, and its low and high limits from 0x34 and 0x35.
                                lowHighTempRegisterAddress = (byte)Constants.RegisterAddressZone4LowHighTemp;
                                minTempRegisterAddress = (byte)Constants.RegisterAddressZone4TempLimit;
                                absoluteTempRegisterAddress = (byte)Constants.RegisterAddressZone4AbsTempLimit;
                                registerAddressZoneTempRange = (byte)Constants.RegisterAddressZone4TempRange;
                            }

                            byte minTemp;
                            byte maxTemp;
                            // The high limit is read from the address one above the low limit.
                            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, lowHighTempRegisterAddress, out minTemp);
                            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)(lowHighTempRegisterAddress + 1), out maxTemp);

                            byte currentZoneConfig;
                            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, registerAddressZoneTempRange, out currentZoneConfig);

                            // For example, a range byte of 0xA5 becomes 10 after the shift, which
                            // RanxToRange turns into a span of 20.0.
                            currentZoneConfig >>= 4;
                            float rANxConfigured = RanxToRange[currentZoneConfig];

                            // Each byte is read as two's complement, with the sensor base added
                            // for CPU zones under PECI; 0xF6 reads as −10.
                            float minCur = ConvertTemperatureByteToFloat(minTemp, isCpu);
                            float maxCur = ConvertTemperatureByteToFloat(maxTemp, isCpu);
                            byte tempLimitByte;
                            byte absTempLimitByte;
                            // The absolute limit byte is kept raw as well as converted, because
                            // the disabled check below compares the raw byte with 0x80.
                            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, absoluteTempRegisterAddress, out absTempLimitByte);
                            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, minTempRegisterAddress, out tempLimitByte);
                            float tempLimit = ConvertTemperatureByteToFloat(tempLimitByte, isCpu);
                            float absTempLimit = ConvertTemperatureByteToFloat(absTempLimitByte, isCpu);

                            StringBuilder stringBuilder0 = new StringBuilder();
                            // The log shows the absolute limit as its raw byte and the other
                            // limits as converted values.
                            stringBuilder0.AppendFormat("Heceta Raw ( TempUsage={0} Relative={1}, TempLimit={2}, TempRange={3}, LowTemp={4}, HighTemp={5}, AbsTempLimit={6} )", tempUsage, isCpu, tempLimit, rANxConfigured, minCur, maxCur, absTempLimitByte);
                            Intel.Utilities.ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Information,

                                stringBuilder0.ToString(), null, null, Intel.Utilities.ExceptionHandling.DefaultFileName);

                            // The lower of the low limit and the temperature limit starts the
                            // range, and the nominal band starts at the same point: a low limit of
                            // 10 and a limit of 40 give rmin = nmin = 10.
                            rmin = Math.Min(minCur, tempLimit);
                            nmin = rmin;

                            // For a CPU zone both nmax and hwt are relative to the sensor base: a
                            // control temperature of 20 gives nmax = base + 20 and hwt = base +
                            // floor(15) = base + 15.
                            if (isCpu)
                            {
                                float hot_spot;
                                TheHecetaThermalDevice.GetTControlTemp(out hot_spot);
                                nmax = hot_spot + ProcessorDetails.TemperatureSensorBase;
                                hwt = (float)Math.Floor(hot_spot * 0.75) + ProcessorDetails.TemperatureSensorBase;
                            }
                            else
                            {
                                // For other zones the nominal band ends at the limit plus the
                                // zone's span: a limit of 40 with span 32 gives nmax = 72, and hwt
                                // is the byte 100 read as a plain temperature, 100.
                                nmax = tempLimit + rANxConfigured;
                                hwt = HecetaInfo.ConvertTemperatureByteToFloat(100, false);
                            }

                            
                            // With limit 40, nmax 72 and an absolute limit of 90, the inferred
                            // value is 90 − 50 × 0.1 = 85, so nmax stays 72 and hwt becomes
                            // max(90, 100) = 100.
                            if (absTempLimitByte != AllOnDisabled)
                            {
                                float inferredNmin = absTempLimit - (absTempLimit - tempLimit) * 0.1f;
                                nmax = Math.Min(inferredNmin, nmax);
                                hwt = Math.Max(absTempLimit, hwt);
                                hwt = Math.Max(nmax, hwt);
                                peciInUse = true;

                            }

                            // The range top is the higher of the high limit and hwt: a high limit
                            // of 127 gives rmax = 127, while a high limit of 80 with hwt 100 gives
                            // 100.
                            rmax = Math.Max(maxCur, hwt);

                            // These ordering checks only log warnings; the values stay as they
                            // are, apart from the nmax clamps below.
                            if (rmin > nmin)
                            {
                                ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, Resources.WARN_ThermalZoneRminNmin, null, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                            }

                            if (nmin > nmax)
                            {
                                ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, Resources.WARN_ThermalZoneNminNmax, null, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                            }

                            if (nmax > hwt)
                            {
                                ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, Resources.WARN_ThermalZoneNmaxHwt, null, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                            }

                            if (hwt > rmax)
                            {
                                ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, Resources.WARN_ThermalZoneHwtRmax, null, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                            }

                            // In the CPU example, nmax = base + 20 is cut back to hwt = base + 15,
                            // and the next line then keeps nmax from falling below rmin.
                            nmax = Math.Min(hwt, nmax); // Confine nmax to prior to hwt
                            nmax = Math.Max(nmax, rmin); // Protect the nmax value from prior potential changes

                            StringBuilder stringBuilder1 = new StringBuilder();
                            stringBuilder1.AppendFormat("Heceta Derived Thresholds ( TempUsage={0} rmin={1}, nmin={2}, nmax={3}, hwt={4}, rmax={5} )", tempUsage, rmin, nmin, nmax, hwt, rmax);
                            Intel.Utilities.ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Information,
                                stringBuilder1.ToString(), null, null, Intel.Utilities.ExceptionHandling.DefaultFileName);

                            // The derived values are checked with the same rules as configured
                            // ones, but a failure is only logged and the values are still used
                            // below.
                            ZoneTemperatureRangeData newZoneTemperatureRangeData = new ZoneTemperatureRangeData();
                            newZoneTemperatureRangeData.RangeMin = rmin;
                            newZoneTemperatureRangeData.RangeMax = rmax;
                            newZoneTemperatureRangeData.NominalMin = nmin;
                            newZoneTemperatureRangeData.NominalMax = nmax;
                            newZoneTemperatureRangeData.HighWarningThreshold = hwt;
                            errorMessageString = "";
                            if (!TemperatureRangeDataIsValid(newZoneTemperatureRangeData, isCpu, out errorMessageString))
                            {
                                string messageStringString = string.Format("Error determining valid temperature range values for zone {0} - {1}", i.ToString(), errorMessageString);
                                Exception tempRangeException = new System.Exception(errorMessageString);
                                ExceptionHandling.Log(EventLogEntryType.Error, messageStringString, tempRangeException, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                            }
                        }
                    }

                    // The reading and STP minimum items share one range. Their ItemIds are
                    // RESERVED_ITEM_TEMP_HCTA_MIN_START or RESERVED_MONITOR_TEMPERATURE_START plus the usage byte, not the
                    // zone index.
                    _AddRange((ItemId)(ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START + tempUsage), new MonitorRange<float>(rmin, rmax, nmin, nmax, rmin, hwt), ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START, ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_END);
                    // Reading and minimum items get identical ranges; this one is bounded by
                    // RESERVED_MONITOR_TEMPERATURE_START and SYS_AMBIENT4_TEMPERATURE_MONITOR.
                    _AddRange((ItemId)(ItemId.RESERVED_MONITOR_TEMPERATURE_START + tempUsage), new MonitorRange<float>(rmin, rmax, nmin, nmax, rmin, hwt), ItemId.RESERVED_MONITOR_TEMPERATURE_START, ItemId.SYS_AMBIENT4_TEMPERATURE_MONITOR);

                    // The flag stored for each item is isCpu, so only CPU zones under PECI count
                    // as relative.
                    this.RelativeTemperatureItems.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START + tempUsage), isCpu);
                    this.RelativeTemperatureItems.Add((ItemId)(ItemId.RESERVED_MONITOR_TEMPERATURE_START + tempUsage), isCpu);
                    this.RebootRequired.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START + tempUsage), false);
                    this.IsWritable.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_HCTA_MIN_START + tempUsage), true);

                    // The range item gets writable and reboot flags but no MonitorRange of its
                    // own.
                    this.RebootRequired.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_START + tempUsage), false);
                    this.IsWritable.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_HCTA_RANGE_START + tempUsage), true);

                    // Only zones read from registers with an absolute limit byte other than 0x80
                    // get an all-on item with the same range values.
                    if (peciInUse)
                    {
                        _AddRange((ItemId)(ItemId.RESERVED_ITEM_TEMP_ALLON_START + tempUsage), new MonitorRange<float>(rmin, rmax, nmin, nmax, rmin, hwt), ItemId.RESERVED_ITEM_TEMP_ALLON_START, ItemId.RESERVED_ITEM_TEMP_ALLON_END);

                        this.RelativeTemperatureItems.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_ALLON_START + tempUsage), isCpu);
                        this.RebootRequired.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_ALLON_START + tempUsage), false);
                        this.IsWritable.Add((ItemId)(ItemId.RESERVED_ITEM_TEMP_ALLON_START + tempUsage), true);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the configured bounds first (relative or absolute, chosen by the flag), then the
        /// ordering rmin ≤ nmin ≤ nmax ≤ hwt ≤ rmax with rmin ≤ rmax; equal values pass. For
        /// example, 10, 10, 72, 100 and 127 pass.
        /// </summary>
        private bool TemperatureRangeDataIsValid( ZoneTemperatureRangeData rangeData, bool relative, out string messageString )
		{
			bool valid = true;
			messageString = "";
			// The relative flag is the zone's isCpu value, so CPU zones under PECI use the
			// DefaultTempMonitorRelativeHeceta limits and all others use the absolute limits.
			if(relative)
			{
				if(rangeData.RangeMin < m_Config.DefaultTempMonitorRelativeHecetaRangeMin)
				{
					valid = false;
					messageString += string.Format("Range min ({0}) is less than range min limit ({1})", rangeData.RangeMin.ToString(), m_Config.DefaultTempMonitorRelativeHecetaRangeMin.ToString());
				}
				if(rangeData.RangeMax > m_Config.DefaultTempMonitorRelativeHecetaRangeMax)
				{
					valid = false;
					messageString += string.Format("Range max ({0}) is greater than range max limit ({1})", rangeData.RangeMax.ToString(), m_Config.DefaultTempMonitorRelativeHecetaRangeMax.ToString());
				}
			}
			else
			{
				if(rangeData.RangeMin < m_Config.DefaultTempMonitorAbsoluteHecetaRangeMin)
				{
					valid = false;
					messageString += string.Format("Range min ({0}) is less than range min limit ({1})", rangeData.RangeMin.ToString(), m_Config.DefaultTempMonitorAbsoluteHecetaRangeMin.ToString());
				}
				if(rangeData.RangeMax > m_Config.DefaultTempMonitorAbsoluteHecetaRangeMax)
				{
					valid = false;
					messageString += string.Format("Range max ({0}) is greater than range max limit ({1})", rangeData.RangeMax.ToString(), m_Config.DefaultTempMonitorAbsoluteHecetaRangeMax.ToString());
				}
			}
			// The ordering checks form an else-if chain and assign rather than append, so when one
			// fails its message replaces any bound messages collected above and only the first
			// failing ordering test is reported.
			if(rangeData.RangeMin > rangeData.RangeMax || rangeData.RangeMin > rangeData.NominalMin)
			{
				valid = false;
				messageString = string.Format("Range min ({0}) not less than range max ({1}) and less than nominal min ({2})", rangeData.RangeMin.ToString(), rangeData.RangeMax.ToString(), rangeData.NominalMin.ToString());
			}
			else if (rangeData.NominalMin > rangeData.NominalMax)
			{
				valid = false;
				messageString = string.Format("Range nominal min ({0}) not less than nominal max ({1})", rangeData.NominalMin.ToString(), rangeData.NominalMax.ToString());
			}
			else if (rangeData.NominalMax > rangeData.RangeMax)
			{
				valid = false;
				messageString = string.Format("Range nominal max ({0}) not less than range max ({1})", rangeData.NominalMax.ToString(), rangeData.RangeMax.ToString());
			}
			else if (rangeData.HighWarningThreshold < rangeData.NominalMax || rangeData.HighWarningThreshold > rangeData.RangeMax)
			{
				// hwt must lie between nmax and rmax, both ends included.
				valid = false;
				messageString = string.Format("Range high warning ({0}) not greater than nominal max ({1}) and less than range max ({2})", rangeData.HighWarningThreshold.ToString(), rangeData.NominalMax.ToString(), rangeData.RangeMax.ToString());
			}
			
			return valid;
		}

        /// <summary>
        /// A zone entry counts as defined when any of its five values is non-zero; an all-zero
        /// entry, such as a default struct, means the registers are used instead.
        /// </summary>
        private bool ZoneRangeDataIsDefined(ZoneTemperatureRangeData rangeData)
        {
            bool exists = false;
            if (!rangeData.RangeMin.Equals(0.0f)) exists = true;
            else if (!rangeData.RangeMax.Equals(0.0f)) exists = true;
            else if (!rangeData.NominalMin.Equals(0.0f)) exists = true;
            else if (!rangeData.NominalMax.Equals(0.0f)) exists = true;
            else if (!rangeData.HighWarningThreshold.Equals(0.0f)) exists = true;
            return exists;
        }

        /// <summary>
        /// Reads the PECI capability and state and the vendor id. The flags are only ever set to
        /// true here, and the vendor is overwritten on every call.
        /// </summary>
        private void _SetHecetaStateInfo()
        {
            // check for PECI support
            byte registerData;
            // Bit 2 of the version and stepping register gates the PECI checks: 0x6C & 0x04 = 4
            // leads to them, while 0x6A & 0x04 = 0 skips them.
            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)Constants.RegisterVersionStepping, out registerData);
            int code = Convert.ToInt16(registerData);
            int andMaskFanConfigReg2 = code & 0x04;
            if (andMaskFanConfigReg2 == 0x04) //Peci configuration                        
            {
                // Status of PECI enable
                TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)Constants.RegisterConfiguration, out registerData);
                // Bit 4 of configuration register 0x40 marks PECI as enabled.
                andMaskFanConfigReg2 = registerData & 0x10;
                if (andMaskFanConfigReg2 == 0x10)
                {
                    PeciSupportedAndEnabled = true;
                }
                // Is PECI configured to replace Zone 1?                    
                TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)Constants.RegisterPeciConfiguration, out registerData);
                // Bit 4 of the PECI configuration register 0x36 marks replace mode; it is read
                // even when the enable bit above is clear.
                andMaskFanConfigReg2 = registerData & 0x10;
                if (andMaskFanConfigReg2 == 0x10)
                {
                    PeciReplaceMode = true;
                }
            }

            // Read the vendor id
            TheSmbusDevice.ByteRead(TheHecetaSmbusAddress, (byte)Constants.RegisterAddressVendorId, out registerData);
            // Each known vendor id byte selects its enum value; any other byte gives UNKNOWN.
            byte vendorId = registerData;
            switch (vendorId)
            {
                case (byte)Constants.VendorIdentifierAndigilog:
                    TheHecetaVendor = HecetaVendor.ANDIGILOG;
                    break;
                case (byte)Constants.VendorIdentifierNational:
                    TheHecetaVendor = HecetaVendor.NATIONAL;
                    break;
                case (byte)Constants.VendorIdentifierOnSemi:
                    TheHecetaVendor = HecetaVendor.ONSEMI;
                    break;
                case (byte)Constants.VendorIdentifierSmsc:
                    TheHecetaVendor = HecetaVendor.SMSC;
                    break;
                default:
                    TheHecetaVendor = HecetaVendor.UNKNOWN;
                    break;
            }
        }

        /// <summary>
        /// Fills both lookup directions and the allowed span list at once; Dictionary and
        /// SortedList Add throw on a repeated code or span.
        /// </summary>
        private void _AddRanxMapping(byte ranx, float range)
        {
            this.RanxToRange.Add(ranx, range);
            this.RangeToRanx.Add(range, ranx);

            this.AllowedTempRanges.Add(range, range);
        }

        #endregion

        #region Voltage refresh methods

        /// <summary>
        /// Maps a voltage offset 0 to 5 to its monitor item. Offset 0 depends on which BIOS devices
        /// exist, and offset 5 depends on the vendor. A null result means the monitor is not
        /// reported, and any other offset throws.
        /// </summary>
        private ItemId? _GetVoltageMonitorUsage(byte i)
        {
            ItemId? mapping = null;

            switch ((Constants)i)
            {
                case Constants.VoltageMonitorOffset_Vccp:
                    {
                        mapping = ItemId.PROC1_VOLTAGE_MONITOR;
                        break;
                    }
                case Constants.VoltageMonitorOffset_5_0V:
                    {
                        mapping = ItemId.POS_5_VOLT_RAIL_MONITOR;
                        break;
                    }
                case Constants.VoltageMonitorOffset_3_3V:
                    {
                        mapping = ItemId.POS_3_3_VOLT_RAIL_MONITOR;
                        break;
                    }
                case Constants.VoltageMonitorOffset_2_5V:
                    {
                        // Device 17 is checked first, so when both BIOS devices exist offset 0 is
                        // the IOH monitor; with neither the result stays null.
                        BiosSettingDevice dev;

                        TheBiosTables.GetBiosSettingDevice(BiosDeviceGlvio18, out dev);

                        if (dev != null)
                        {
                            mapping = ItemId.IOH_VOLTAGE_MONITOR;
                        }
                        else
                        {
                            TheBiosTables.GetBiosSettingDevice(BiosDevice2_5V, out dev);

                            if (dev != null)
                            {
                                mapping = ItemId.MCH_VOLTAGE_MONITOR;
                            }
                        }

                        break;
                    }
                case Constants.VoltageMonitorOffset_12_V:
                    {
                        mapping = ItemId.POS_12_VOLT_RAIL_MONITOR;
                        break;
                    }
                case Constants.VoltageMonitorOffset_Uncore:
                    {
                        // The uncore monitor is reported only for the one vendor value checked
                        // here; for every other vendor offset 5 yields null.
                        if (TheHecetaVendor == HecetaVendor.ONSEMI)
                        {
                            mapping = ItemId.UNCORE_VOLTAGE_MONITOR;
                        }
                        break;
                    }

                // Unreachable from _SetVoltageInfo, whose loop stops below 6.
                default:
                    {
                        throw new System.ArgumentException("Unhandled voltage type");
                    }
            }
            return mapping;
        }

        /// <summary>
        /// Return the maximum allowable voltage of the specified item, as a floating point value
        /// </summary>
        /// <param name="id">id for the voltage monitor</param>
        /// <returns>maximum allowable voltage</returns>
        private static float _GetFloatMaxVoltage(ItemId id)
        {
            // Returns the full-scale voltage a byte of 255 stands for; 12 V maps to 16.0, so one
            // step is 16 / 255 ≈ 0.063 V. The default case sits in the middle of the switch, so
            // the explicitly listed ids and all unlisted ones throw.
            switch (id)
            {
                case ItemId.POS_12_VOLT_RAIL_MONITOR:
                    {
                        return 16.0f;
                    }
                case ItemId.STANDBY3_3_VOLTAGE_MONITOR:
                case ItemId.PCH_VOLTAGE_MONITOR:
                case ItemId.MEMORY_VOLTAGE_MONITOR:
                default:
                    {
                        throw new System.Exception("Invalid ItemId");
                    }
                case ItemId.POS_3_3_VOLT_RAIL_MONITOR:
                    {
                        return 4.4f;
                    }
                case ItemId.IOH_VOLTAGE_MONITOR:
                case ItemId.MCH_VOLTAGE_MONITOR:
                    {
                        return 3.33f;
                    }
                case ItemId.POS_5_VOLT_RAIL_MONITOR:
                    {
                        return 6.66f;
                    }
                case ItemId.UNCORE_VOLTAGE_MONITOR:
                    {
                        return 2.25f;
                    }
                case ItemId.PROC1_VOLTAGE_MONITOR:
                    {
                        return 3.0f;
                    }
            }
        }

        /// <summary>
        /// Returns the nominal voltage for the rails whose target is fixed. PROC1 throws because
        /// _GetVoltageRanges takes its target from the BIOS tables, and the ids listed with the
        /// default case throw as well.
        /// </summary>
        private static float _GetFloatTargetVoltage(ItemId id)
        {
            switch (id)
            {
                case ItemId.STANDBY3_3_VOLTAGE_MONITOR:
                case ItemId.PCH_VOLTAGE_MONITOR:
                case ItemId.MEMORY_VOLTAGE_MONITOR:
                default:
                    {
                        throw new System.Exception("Invalid ItemId");
                    }
                case ItemId.POS_12_VOLT_RAIL_MONITOR:
                    {
                        return 12.0f;
                    }
                case ItemId.POS_3_3_VOLT_RAIL_MONITOR:
                    {
                        return 3.3f;
                    }
                case ItemId.IOH_VOLTAGE_MONITOR:
                    {
                        return 2.5f;
                    }
                case ItemId.MCH_VOLTAGE_MONITOR:
                    {
                        return 2.5f;
                    }
                case ItemId.POS_5_VOLT_RAIL_MONITOR:
                    {
                        return 5.0f;
                    }
                case ItemId.UNCORE_VOLTAGE_MONITOR:
                    {
                        // The processor type comes from the platform detection service resolved
                        // through IoC; one type gets 1.1 V and every other gets 1.15 V.
                        return (IoC.Resolve<IPlatformDetection>().GetProcessorType() == ProcessorType.Bloomfield) ? 
                            1.1f : 
                            1.15f;
                    }

                case ItemId.PROC1_VOLTAGE_MONITOR:
                    {
                        throw new System.Exception("Processor Voltage IDs are not supported by the GetFloatTargetVoltage method");
                    }
            }
        }

        #endregion Voltage refresh methods

        // CONVERSION HELPERS

        public static byte ConvertFloatToVoltageByte(ItemId id, float voltage)
        {
            // Scales against the item's full-scale value and truncates: 12.0 V on the 12 V rail
            // gives 12 / 16 × 255 = 191.25, stored as 191.
            float range = _GetFloatMaxVoltage(id);

            return (byte)(((float)(voltage / range)) * 255.0f);
        }

        /// <summary>
        /// The inverse scaling: byte 191 on the 12 V rail gives 16 × 191 / 255 ≈ 11.98 V, so a
        /// round trip can lose up to one step.
        /// </summary>
        public static float ConvertVoltageByteToFloat(ItemId id, byte voltage)
        {
            float range = _GetFloatMaxVoltage(id);

            return (float)(range * voltage / 255.0f);
        }

        public static float ConvertTemperatureByteToFloat(byte temperature, bool is_cpu)
        {
            sbyte sb = unchecked((sbyte)temperature);                                                           // Cast to account for two's compliment negative number possibilities

            // For a CPU monitor under PECI the signed byte is an offset from the sensor base, so
            // 0xF6 gives base − 10; otherwise 0xF6 is −10 degrees.
            if (TheHeceta.PeciSupportedAndEnabled && is_cpu)
            {
                return ((float)ProcessorDetails.TemperatureSensorBase + (float)sb);
            }
            else return (float)sb;
        }

        /// <summary>
        /// Convert floating point numbers to byte values to store temperatures.
        /// </summary>
        /// <param name="temperature">Temperature in floating point format.</param>
        /// <param name="is_cpu">Is this a CPU based monitor?</param>
        /// <returns>Byte value of temperature.</returns>
        public static byte ConvertTemperatureFloatToByte(float temperature, bool is_cpu)
        {
            sbyte sb;

            // Reverses ConvertTemperatureByteToFloat: base − 10 on a CPU monitor under PECI gives
            // −10, stored as 0xF6. The float-to-sbyte cast truncates, so 72.9 becomes 72.
            if (TheHeceta.PeciSupportedAndEnabled && is_cpu)
            {
                sb = (sbyte)(temperature - ProcessorDetails.TemperatureSensorBase);
            }
            else
            {
                sb = (sbyte)(temperature);
            }

            return unchecked((byte)sb);
        }

        public static ushort ConvertFanTachDataToRPM(ushort data)
        {
            // The count is the tachometer period; a count of 1000 gives (60,000,000 / (1000 ×
            // 11.111)) / 2 ≈ 2700.03, truncated to 2700 RPM.
            double fanRpm = (HecetaInfo.NumMicrosecondsPerSecond / (data * FanTachPeriod)) / FanTachPulses;

            return (ushort)fanRpm;
        }

        // duty cycle is from 0 to 255
        // But GUI needs percentage instead
        public static float ConvertByteToFloat(byte dutyCycle)
        {
            // Rounds to whole percent: a duty cycle byte of 128 gives 128 / 255 × 100 ≈ 50.2,
            // shown as 50.
            return (float)(Math.Round(((double)dutyCycle / 255.0) * 100));
        }

        public static byte ConvertFloatToByte(float dutyCycle)
        {
            // Truncates rather than rounds: 50 percent gives 127.5 and is stored as 127, so 128 →
            // 50% → 127.
            return (byte)((float)(dutyCycle/100) * 255.0f);
        }

        /// <summary>
        /// Works out a voltage item's ranges in one of four ways. PROC1, IOH and MCH take their
        /// target from a BIOS device default setting (1.25 V when the device is absent) and derive
        /// every limit as a fraction of it. Uncore and the fixed rails take their target from
        /// _GetFloatTargetVoltage and pass the warning limits through a byte round trip, so they
        /// land on register steps. rmin and rmax are rounded to one decimal place.
        /// </summary>
        private void _GetVoltageRanges(ItemId id, byte i, out float rmin, out float rmax, out float nmin, out float nmax, out float wlow, out float whigh)
        {
            byte dummyRmin;
            byte dummyRmax;
            float dutyCycleRanged;

            // this is a real hack -- do we want to encapsulate the GetBiosSettingDevice here and load it once, or push it down
            // to the places where it is used (to make it test-oriented?)

            if (id == ItemId.PROC1_VOLTAGE_MONITOR)
            {
                BiosSettingDevice cpu_voltage;
                // The entry picked is the device's default setting, and its float value becomes
                // the target; the index returned with it is not used.
                TheBiosTables.GetBiosSettingDevice(BiosDeviceCpuVoltage, out cpu_voltage);
                if (cpu_voltage != null)
                {
                    byte theIndex;
                    // ignore the offset...
                    cpu_voltage.GetSettingEntry(cpu_voltage.DefaultSetting, out dutyCycleRanged, out theIndex);
                }
                else
                {
                    // Used when the BIOS tables have no processor voltage device; the same 1.25 V
                    // fallback appears in the IOH and MCH branches.
                    dutyCycleRanged = 1.25f;
                }

                Intel.Utilities.ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Information,
                                "Target CPU Voltage = " + dutyCycleRanged.ToString(), null, null,
                                Intel.Utilities.ExceptionHandling.DefaultFileName);

                // With a 1.25 V target, low-end and critical margins of 0.05 each and a warning
                // margin of 0.05: wlow = 1.125, rmin = round(0.875, 1) = 0.9, nmin = 1.1875, nmax
                // = 1.3125 and rmax = round(2.0, 1) = 2.0.
                wlow = dutyCycleRanged - dutyCycleRanged * (this.m_Config.DefaultVoltageWarningDynamicLowEndMargin + this.m_Config.DefaultVoltageCriticalMargin);
                // ugly, but we round to 0.1 right below... this is so that the layout effects of the largest value are displayed properly
                rmin =
                    (float)(System.Math.Round(
                    dutyCycleRanged - dutyCycleRanged * (0.20f + this.m_Config.DefaultVoltageWarningDynamicLowEndMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1));
                nmin = dutyCycleRanged - dutyCycleRanged * this.m_Config.DefaultVoltageWarningDynamicLowEndMargin;
                nmax = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;
                // ugly, but we round to 0.1 right below...  this is so that the layout effects of the largest value are displayed properly
                rmax =
                   (float)(System.Math.Round(
                   dutyCycleRanged + dutyCycleRanged * (0.50f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                   1));
                // The upper warning uses the silicon high-side margin alone, not the warning or
                // critical margins.
                whigh = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultSiliconHighSideMargin;
            }
            else if (id == ItemId.IOH_VOLTAGE_MONITOR)
            {
                // Unlike the PROC1 branch, the low side here uses DefaultVoltageWarningMargin
                // instead of the dynamic low-end margin, so wlow and nmin sit symmetric with nmax.
                BiosSettingDevice cpu_voltage;
                TheBiosTables.GetBiosSettingDevice(BiosDeviceGlvio18, out cpu_voltage);
                if (cpu_voltage != null)
                {
                    byte theIndex;

                    // ignore the offset...
                    cpu_voltage.GetSettingEntry(cpu_voltage.DefaultSetting, out dutyCycleRanged, out theIndex);
                }
                else
                {
                    dutyCycleRanged = 1.25f;
                }

                wlow = dutyCycleRanged - dutyCycleRanged * (this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin);
                // ugly, but we round to 0.1 right below...  this is so that the layout effects of the largest value are displayed properly
                rmin =
                    (float)System.Math.Round(
                    dutyCycleRanged - dutyCycleRanged * (0.20f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1);
                nmin = dutyCycleRanged - dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;
                nmax = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;
                // ugly, but we round to 0.1 right below... this is so that the layout effects of the largest value are displayed properly
                rmax =
                    (float)System.Math.Round(
                    dutyCycleRanged + dutyCycleRanged * (0.50f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1);
                whigh = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultSiliconHighSideMargin;
            }
            else if (id == ItemId.MCH_VOLTAGE_MONITOR)
            {
                BiosSettingDevice cpu_voltage;
                // Same arithmetic as the IOH branch, but the target comes from BIOS device 4.
                TheBiosTables.GetBiosSettingDevice(BiosDevice2_5V, out cpu_voltage);
                if (cpu_voltage != null)
                {
                    byte theIndex;

                    // ignore the offset...
                    cpu_voltage.GetSettingEntry(cpu_voltage.DefaultSetting, out dutyCycleRanged, out theIndex);
                }
                else
                {
                    dutyCycleRanged = 1.25f;
                }

                wlow = dutyCycleRanged - dutyCycleRanged * (this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin);
                // ugly, but we round to 0.1 right below... this is so that the layout effects of the largest value are displayed properly
                rmin =
                    (float)System.Math.Round(
                    dutyCycleRanged - dutyCycleRanged * (0.20f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1);
                nmin = dutyCycleRanged - dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;
                nmax = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;
                // ugly, but we round to 0.1 right below... this is so that the layout effects of the largest value are displayed properly
                rmax =
                    (float)System.Math.Round(
                    dutyCycleRanged + dutyCycleRanged * (0.50f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1);
                whigh = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultSiliconHighSideMargin;
            }
            else if (id == ItemId.UNCORE_VOLTAGE_MONITOR)
            {
                // With a 1.15 V target and warning and critical margins of 0.05 each: the bytes
                // are 117 (1.035 V), 130 (target) and 143 (1.265 V), so wlow ≈ 1.032, whigh ≈
                // 1.262, rmin = round(0.8625, 1) = 0.9 and rmax = round(1.4375, 1) = 1.4.
                dutyCycleRanged = _GetFloatTargetVoltage(id);
                dummyRmin = ConvertFloatToVoltageByte(id, dutyCycleRanged - dutyCycleRanged * (this.m_Config.DefaultUncoreVoltageWarningMargin + this.m_Config.DefaultUncoreVoltageCriticalMargin));
                dummyRmax = ConvertFloatToVoltageByte(id, dutyCycleRanged + dutyCycleRanged * (this.m_Config.DefaultUncoreVoltageWarningMargin + this.m_Config.DefaultUncoreVoltageCriticalMargin));

                // The target's byte must lie between the two limit bytes, equal values allowed;
                // otherwise the exception ends _SetVoltageInfo and so the whole refresh.
                if (ConvertFloatToVoltageByte(id, dutyCycleRanged) < dummyRmin)
                {
                    throw new System.Exception("target voltage lower than lower limit");
                }

                if (ConvertFloatToVoltageByte(id, dutyCycleRanged) > dummyRmax)
                {
                    throw new System.Exception("target voltage higher than upper limit");
                }

                // The warning limits are read back from the truncated bytes, so they match what a
                // register can hold rather than the exact margin values.
                wlow = ConvertVoltageByteToFloat(id, dummyRmin);
                whigh = ConvertVoltageByteToFloat(id, dummyRmax);

                nmin = dutyCycleRanged - dutyCycleRanged * this.m_Config.DefaultUncoreVoltageWarningMargin;
                nmax = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultUncoreVoltageWarningMargin;
                // ugly, but we round to 0.1 right below... this is so that the layout effects of the largest value are displayed properly
                rmin =
                    (float)(System.Math.Round(
                    dutyCycleRanged - dutyCycleRanged * (0.15f + this.m_Config.DefaultUncoreVoltageWarningMargin + this.m_Config.DefaultUncoreVoltageCriticalMargin),
                    1));
                // ugly, but we round to 0.1 right below... this is so that the layout effects of the largest value are displayed properly
                rmax =
                    (float)(System.Math.Round(
                    dutyCycleRanged + dutyCycleRanged * (0.15f + this.m_Config.DefaultUncoreVoltageWarningMargin + this.m_Config.DefaultUncoreVoltageCriticalMargin),
                    1));
            }
            else
            {
                // For the 12 V rail with margins of 0.05 each: the limit bytes are 172 and 210
                // around a target byte of 191, giving wlow ≈ 10.79, whigh ≈ 13.18, nmin 11.4, nmax
                // 12.6, rmin 8.4 and rmax 15.6.
                dutyCycleRanged = _GetFloatTargetVoltage(id);
                dummyRmin = ConvertFloatToVoltageByte(id, dutyCycleRanged - dutyCycleRanged * (this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin));
                dummyRmax = ConvertFloatToVoltageByte(id, dutyCycleRanged + dutyCycleRanged * (this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin));

                if (ConvertFloatToVoltageByte(id, dutyCycleRanged) < dummyRmin)
                {
                    throw new System.Exception("target voltage lower than lower limit");
                }

                if (ConvertFloatToVoltageByte(id, dutyCycleRanged) > dummyRmax)
                {
                    throw new System.Exception("target voltage higher than upper limit");
                }

                // The same byte round trip as the uncore branch, with an extra 0.20 rather than
                // 0.15 in the rmin and rmax margins below.
                wlow = ConvertVoltageByteToFloat(id, dummyRmin);
                whigh = ConvertVoltageByteToFloat(id, dummyRmax);

                nmin = dutyCycleRanged - dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;
                nmax = dutyCycleRanged + dutyCycleRanged * this.m_Config.DefaultVoltageWarningMargin;

                // ugly, but we round to 0.1 right below...this is so that the layout effects of the largest value are displayed properly
                rmin =
                    (float)(System.Math.Round(
                    dutyCycleRanged - dutyCycleRanged * (0.20f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1));

                // ugly, but we round to 0.1 right below...this is so that the layout effects of the largest value are displayed properly
                rmax =
                    (float)(System.Math.Round(
                    dutyCycleRanged + dutyCycleRanged * (0.20f + this.m_Config.DefaultVoltageWarningMargin + this.m_Config.DefaultVoltageCriticalMargin),
                    1));
            }
        }

        /// <summary>
        /// Walks voltage offsets 0 to 5, skips those with no monitor item, and adds one range per
        /// remaining item; it runs last because the uncore mapping needs the vendor read by
        /// _SetHecetaStateInfo.
        /// </summary>
        private void _SetVoltageInfo()
        {
            // voltages - only first six supported
            for (byte i = 0; i < (byte)Constants.MaxVoltageMonitors; ++i)
            {
                // For example, offset 4 maps to POS_12_VOLT_RAIL_MONITOR, while offset 5 maps to
                // nothing unless the vendor check in _GetVoltageMonitorUsage passes.
                ItemId? id = _GetVoltageMonitorUsage(i);

                if (id.HasValue)
                {
                    float rmin, rmax, nmin, nmax, wlow, whigh;

                    _GetVoltageRanges(id.Value, i,
                        out rmin,
                        out rmax,
                        out nmin,
                        out nmax,
                        out wlow,
                        out whigh);

                    // MonitorRange gets rmin, rmax, nmin, nmax, wlow and whigh in that order,
                    // bounded by the RESERVED_MONITOR_VOLT start and end ids.
                    _AddRange(id.Value,
                        new MonitorRange<float>(rmin, rmax, nmin, nmax, wlow, whigh),
                        ItemId.RESERVED_MONITOR_VOLT_START,
                        ItemId.RESERVED_MONITOR_VOLT_END);
                }
            }
        }
    }

}
