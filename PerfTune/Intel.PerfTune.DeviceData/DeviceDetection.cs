/*
 * Builds typed hardware item objects for tuning and monitoring from device descriptions read out
 * of BIOS tables. The constructor queries the table interface once per clock, BIOS-setting and
 * voltage implementation type, and stores each result, null included, in per-type dictionaries. It
 * then probes the Heceta and ACPI thermal sources and fills tables that map each ItemId to an
 * implementation type. The public getters look an ItemId up in those tables and build an SMBus,
 * GPIO/IO, BIOS, MSR, disk or thermal item from the cached device. Construction must complete
 * before any getter runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Intel.Utilities;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.DeviceData.Thermals;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.ServerUtilities.ProcessorDetails;
using Intel.PerfTune.Config;
using System.Diagnostics.CodeAnalysis;
using BiosAccessLib;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// One instance holds one detection pass. Its device maps and ItemId tables are filled only by
    /// the constructor, and every getter reads them without further locking. A getter returns null
    /// when an item is known but its device was not detected, and throws when the ItemId belongs to
    /// none of its tables.
    /// </summary>
    public class DeviceDetection
    {
        // device data interface object
        private static Object TheLock = new Object();
        /// <summary>
        /// Static, so it is shared by every instance in the process. It is read and written only
        /// under TheLock, which makes UpdateProgressInfo(false) run for the first DeviceDetection
        /// constructed and be skipped for each later one.
        /// </summary>
        private static bool SeenHwDetect = false;

        /// <summary>
        /// These are ioType codes returned by GetGpioVoltageData. _InitializeIoVoltageData compares
        /// ioType against them only for non-indexed ports, to choose between legacy port IO and
        /// memory-mapped IO.
        /// </summary>
        private const UInt32 IoTypePortBased = 2;
        /// <summary>
        /// This is checked after the indexed-port case and the port-based case. A non-indexed port
        /// whose ioType matches neither constant makes IO voltage initialization throw.
        /// </summary>
        private const UInt32 IoTypeMemoryMapped = 1;

        // device access objects
        private BiosTableAccess m_BiosTables = new BiosTableAccessClass();
        /// <summary>
        /// The constructor stores an entry for every ClockImplementationType value, null when the
        /// tables report no device. Indexing by any enum member therefore finds a key after
        /// construction, and callers test the stored value for null instead of calling ContainsKey.
        /// </summary>
        private Dictionary<ClockImplementationType, SmbusClockDevice> m_SmbusClockDevices = new Dictionary<ClockImplementationType, SmbusClockDevice>();
        /// <summary>
        /// Filled the same way as the clock map, with one entry per BiosImplementationType. It is
        /// read by all three GetBiosData overloads, which check for null, and by
        /// _InitializeBiosData, which assumes the entry is non-null.
        /// </summary>
        private Dictionary<BiosImplementationType, BiosSettingDevice> m_BiosSettingDevices = new Dictionary<BiosImplementationType, BiosSettingDevice>();
        /// <summary>
        /// The SMBus and GPIO voltage maps share the VoltageImplementationType key space. The
        /// constructor throws if one type has a device in both maps, so after construction at most
        /// one of the two entries for a type is non-null.
        /// </summary>
        private Dictionary<VoltageImplementationType, SmbusVoltageDevice> m_SmbusVoltageDevices = new Dictionary<VoltageImplementationType, SmbusVoltageDevice>();
        /// <summary>
        /// GetVoltageData consults the GPIO device for a type only when the SMBus entry for that
        /// same type is null.
        /// </summary>
        private Dictionary<VoltageImplementationType, GpioVoltageDevice> m_GpioVoltageDevices = new Dictionary<VoltageImplementationType, GpioVoltageDevice>();
        /// <summary>
        /// Non-null only when the tables report a Heceta thermal device and
        /// HecetaInfo.GetHecetaInfo returns info for it. While non-null, the voltage, temperature,
        /// fan and bool/mode thermal getters take their Heceta branch and never reach the ACPI
        /// branch.
        /// </summary>
        private HecetaInfo m_Heceta = null;
        /// <summary>
        /// Supplies the Ranges table used to bound ACPI voltage, temperature and fan monitors and
        /// DIMM temperature monitors. It is built from m_AcpiThermalDevice near the end of the
        /// constructor.
        /// </summary>
        private AcpiThermalInfo m_AcpiThermalInfo = null;
        /// <summary>
        /// Assigned in the constructor before AcpiThermalInfo is built from it. The getters still
        /// test it for null before querying voltage, temperature or fan data from it.
        /// </summary>
        private ACPIThermalDevice m_AcpiThermalDevice = null;
        /// <summary>
        /// DIMM sensor information. GetThermalFloat consults it only as the last fallback for
        /// memory temperature items, after the Heceta and ACPI tiers have both declined.
        /// </summary>
        private ThermalSensorInfo m_DimmThermalSensorInfo;

        // interface implementation type hash tables
        private Dictionary<ItemId, ClockImplementationType> m_FloatClockItems = new Dictionary<ItemId, ClockImplementationType>();
        /// <summary>
        /// Clock items that have no SMBus device behind them. GetClockData returns an unbounded
        /// DerivedMonitorItemData for these, and does so even when no clock device was detected at
        /// all.
        /// </summary>
        private List<ItemId> m_FloatClockMonitors = new List<ItemId>();
        /// <summary>
        /// Maps voltage ItemIds to the implementation type that keys both the SMBus and the GPIO
        /// voltage maps.
        /// </summary>
        private Dictionary<ItemId, VoltageImplementationType> m_FloatVoltageItems = new Dictionary<ItemId, VoltageImplementationType>();
        /// <summary>
        /// The float, int and bool BIOS tables are kept apart, so each GetBiosData overload accepts
        /// only its own ItemIds and throws for the rest. An ItemId may also appear in the clock or
        /// voltage tables; for example, CPU_VOLTAGE is in both m_FloatVoltageItems and this table.
        /// </summary>
        private Dictionary<ItemId, BiosImplementationType> m_FloatBiosItems = new Dictionary<ItemId, BiosImplementationType>();
        private Dictionary<ItemId, BiosImplementationType> m_IntBiosItems = new Dictionary<ItemId, BiosImplementationType>();
        private Dictionary<ItemId, BiosImplementationType> m_BoolBiosItems = new Dictionary<ItemId, BiosImplementationType>();
        /// <summary>
        /// Fills MSR-backed processor items for both GetProcessorData overloads.
        /// </summary>
        private ProcessorTypeDetection m_ProcessorDetection = new ProcessorTypeDetection();
        /// <summary>
        /// Set from the constructor argument, which may be null. When it is null, Heceta and ACPI
        /// info are built with a null ManualTune argument instead.
        /// </summary>
        private PerfTuneConfig m_PerfTuneConfig = null;
        /// <summary>
        /// Becomes true the first time GetThermalFloat builds an ACPI monitor for a memory
        /// temperature item. From then on, memory items that ACPI does not claim skip the DIMM
        /// fallback. This is instance state, so the result for one memory item can depend on which
        /// items were requested before it.
        /// </summary>
        private Boolean m_IsTSonDimmSupportedinBios = false;
        /// <summary>
        /// Runs detection in a fixed order: a one-time progress report under the lock, a disk store
        /// reset, per-type BIOS table queries with a voltage conflict check, Heceta and QST probes,
        /// the ItemId table fills, and finally ACPI and DIMM thermal info. Any exception inside the
        /// try, including the conflict check and duplicate-key failures from Dictionary.Add, is
        /// wrapped in VirtualDeviceException, so callers see one failure type.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public DeviceDetection(PerfTuneConfig perfTuneConfigObject)
        {
            // ENTER and EXIT bracket detection in the log. EXIT is written only on success,
            // because the catch block rethrows.
            ExceptionHandling.Log(EventLogEntryType.Information, "HW_DETECT: ENTER", null);

            // The lock makes the test-and-set of SeenHwDetect atomic across instances. If two
            // instances are constructed concurrently, only one of them sees the flag false.
            lock (TheLock)
            {
                if (!SeenHwDetect)
                {
                    XtuServiceLaunchProgress.UpdateProgressInfo(false);
                    SeenHwDetect = true;
                }
            }

            // Every step from the disk store reset to the DIMM sensor read runs inside this one
            // try, so a failure at any stage surfaces as VirtualDeviceException with the original
            // exception as its InnerException.
            try
            {
                // Start with removing Disk Store Device.
                // This is to ensure that in the event of a data format change if the device cannot sucessfully be recreated then the GCL will now fail in creating another device while using the old data store.
                DiskStoreDevice.InitializeDataFile();

                // load clock objects
                foreach (ClockImplementationType clockType in Enum.GetValues(typeof(ClockImplementationType)))
                {
                    // Enum.GetValues visits each defined member, and each value is cast to byte to
                    // form the table query argument. Enum values above 255 would therefore wrap
                    // when cast.
                    SmbusClockDevice smbusClock = null;
                    // Whatever the table call leaves in the out variable, null included, is stored
                    // under the enum key. Later lookups then find a null entry rather than a
                    // missing key.
                    m_BiosTables.GetSmbusClockDevice((byte)clockType, out smbusClock);
                    m_SmbusClockDevices[clockType] = smbusClock;

                    // Logs only presence, as true or false, per implementation type. The event log
                    // thus records which devices detection found.
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: SMBUS_CLOCK_DEVICE[{0}]={1}", clockType, (m_SmbusClockDevices[clockType] != null)), null);
                }

                // load bios setting objects
                foreach (BiosImplementationType biosType in Enum.GetValues(typeof(BiosImplementationType)))
                {
                    BiosSettingDevice biosSetting = null;
                    m_BiosTables.GetBiosSettingDevice((byte)biosType, out biosSetting);
                    m_BiosSettingDevices[biosType] = biosSetting;

                    // Same presence logging as for clocks. A false here means every GetBiosData
                    // call for an ItemId mapped to this type returns null.
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: BIOS_SETTING[{0}]={1}", biosType, (m_BiosSettingDevices[biosType] != null)), null);
                }

                // load voltage objects
                foreach (VoltageImplementationType voltageType in Enum.GetValues(typeof(VoltageImplementationType)))
                {
                    // The variable is reset to null on each pass, so one type's device cannot
                    // carry over into the next type's entry.
                    SmbusVoltageDevice smbusVoltage = null;
                    m_BiosTables.GetSmbusVoltageDevice((byte)voltageType, out smbusVoltage);
                    m_SmbusVoltageDevices[voltageType] = smbusVoltage;

                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: SMBUS_VOLTAGE_DEVICE[{0}]={1}", voltageType, (m_SmbusVoltageDevices[voltageType] != null)), null);

                    // Both device kinds are queried for the same voltage type so the conflict
                    // check below can compare them.
                    GpioVoltageDevice gpioVoltage = null;
                    m_BiosTables.GetGpioVoltageDevice((byte)voltageType, out gpioVoltage);
                    m_GpioVoltageDevices[voltageType] = gpioVoltage;

                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: GPIO_VOLTAGE_DEVICE[{0}]={1}", voltageType, (m_GpioVoltageDevices[voltageType] != null)), null);

                    // A type may be served by SMBus or by GPIO, but not by both. GetVoltageData
                    // picks SMBus first, so a GPIO device for the same type would never be used.
                    // Throwing here aborts the whole detection through the catch below.
                    if (smbusVoltage != null && gpioVoltage != null)
                    {
                        throw new DeviceNotPresentException("Multiple Voltage Control Types are implementing the same Implementation Type!");
                    }
                }

                // Stored after the device loops and before the thermal probes, which are the first
                // code to read it.
                m_PerfTuneConfig = perfTuneConfigObject;

                // load thermal objects
                QstThermalDevice qstThermal = null;
                // QST and Heceta are single devices, both queried with index 0; the QST result
                // goes to the log.
                m_BiosTables.GetQstThermalDevice((byte)0, out qstThermal);

                ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: QST={0}", (qstThermal != null)), null);

                HecetaThermalDevice hecetaThermal = null;
                // A non-null Heceta device does not by itself set m_Heceta. GetHecetaInfo must
                // also return info for it.
                m_BiosTables.GetHecetaThermalDevice((byte)0, out hecetaThermal);

                ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: HECETA={0}", (hecetaThermal != null)), null);

                if (hecetaThermal != null)
                {
                    // ManualTune is passed only when a config object exists; otherwise
                    // GetHecetaInfo receives null. The ACPI thermal info below uses the same
                    // fallback.
                    if (m_PerfTuneConfig != null)
                    {
                        m_Heceta = HecetaInfo.GetHecetaInfo(m_PerfTuneConfig.ManualTune, hecetaThermal);
                    }
                    else
                    {
                        m_Heceta = HecetaInfo.GetHecetaInfo(null, hecetaThermal);
                    }

                    // HECETA_CONFIRM separates a device that was found but produced no info
                    // (HECETA true, confirm false) from one never found, for which no confirm line
                    // is logged.
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("HW_DETECT: HECETA_CONFIRM={0}", !(m_Heceta == null)), null);
                }

                // fill in float clock hashtable
                m_FloatClockItems.Add(ItemId.HOST_CLOCK_FREQUENCY, ClockImplementationType.ClockImplementationType_BCLK1);
                // HOST_CLOCK_FREQUENCY and REFERENCE_FREQUENCY map to the BCLK1 and BCLK2 devices,
                // the same two devices GetDerivedClockData checks for PCI derivation.
                m_FloatClockItems.Add(ItemId.REFERENCE_FREQUENCY, ClockImplementationType.ClockImplementationType_BCLK2);
                // Monitors are listed apart from m_FloatClockItems because they never touch an
                // SMBus device. GetClockData tests this list only after the settable clock table.
                m_FloatClockMonitors.Add(ItemId.CPU_SPEED_MONITOR);
                m_FloatClockMonitors.Add(ItemId.SYSTEM_BUS_SPEED_MONITOR);
                m_FloatClockMonitors.Add(ItemId.MAX_TURBO_SPEED_MONITOR);
                m_FloatClockMonitors.Add(ItemId.MEMORY_FREQUENCY_MONITOR);
                m_FloatClockMonitors.Add(ItemId.QPI_FREQUENCY_MONITOR);
                m_FloatClockMonitors.Add(ItemId.PCI_FREQUENCY_MONITOR);
                m_FloatClockMonitors.Add(ItemId.UNCORE_SPEED_MONITOR);
                // PCIE_FREQUENCY has its own clock type. When that device is absent,
                // GetDerivedClockData can report PCIe as derived from a BCLK instead.
                m_FloatClockItems.Add(ItemId.PCIE_FREQUENCY, ClockImplementationType.ClockImplementationType_PCIE);

                // fill in float voltage hashtable
                m_FloatVoltageItems.Add(ItemId.CPU_VOLTAGE, VoltageImplementationType.VoltageImplementationType_VCC);
                // Dictionary.Add throws ArgumentException on a repeated key, and the catch turns
                // that into a detection failure. Each ItemId can therefore be listed only once per
                // table.
                m_FloatVoltageItems.Add(ItemId.FSB_VOLTAGE, VoltageImplementationType.VoltageImplementationType_VCCP);
                m_FloatVoltageItems.Add(ItemId.QPI_VOLTAGE, VoltageImplementationType.VoltageImplementationType_VCCQPI);
                m_FloatVoltageItems.Add(ItemId.UNCORE_VOLTAGE, VoltageImplementationType.VoltageImplementationType_VCCSA);
                m_FloatVoltageItems.Add(ItemId.MEMORY_VOLTAGE, VoltageImplementationType.VoltageImplementationType_VCCDDR);
                // The four C-state voltage items map to separate PMBus and non-PMBus
                // implementation types. They also appear in the float BIOS table under their own
                // BIOS types.
                m_FloatVoltageItems.Add(ItemId.ItemId_CPU_VccCstate, VoltageImplementationType.VoltageImplementationType_CStateVoltageNoPmbus);
                m_FloatVoltageItems.Add(ItemId.ItemId_CPU_VccCstateOn, VoltageImplementationType.VoltageImplementationType_CStateVoltagePmbus);
                m_FloatVoltageItems.Add(ItemId.ItemId_CPU_VccCstatePll, VoltageImplementationType.VoltageImplementationType_CStateVoltagePllPmbus);
                m_FloatVoltageItems.Add(ItemId.ItemId_CPU_VccCstatePllNoPmBus, VoltageImplementationType.VoltageImplementationType_VccCstatePllNoPmBus);

                // fill in bool bios hashtable
                m_BoolBiosItems.Add(ItemId.ItemId_Core_DynamicL1, BiosImplementationType.BiosImplementationType_CoreDynamicL1);
                // Bool BIOS items are still read as numeric setting entries; _InitializeBiosData
                // converts each entry to true or false using its data type.
                m_BoolBiosItems.Add(ItemId.ItemId_CPU_LP, BiosImplementationType.BiosImplementationType_LPEnable);
                m_BoolBiosItems.Add(ItemId.ItemId_Memory_ImrTemperature, BiosImplementationType.BiosImplementationType_ImrTempEnable);
                m_BoolBiosItems.Add(ItemId.ItemId_PCIe_VC1, BiosImplementationType.BiosImplementationType_PcieVC1Enable);

                // fill in float bios hashtable
                m_FloatBiosItems.Add(ItemId.CPU_VOLTAGE, BiosImplementationType.BiosImplementationType_VCC);
                // Float BIOS items cover voltages, clock frequencies, turbo ratios, power limits
                // and time windows. Their entry values are loaded unchanged as floats.
                m_FloatBiosItems.Add(ItemId.UNCORE_VOLTAGE, BiosImplementationType.BiosImplementationType_VCCDDR);
                m_FloatBiosItems.Add(ItemId.FSB_VOLTAGE, BiosImplementationType.BiosImplementationType_VCCIO);
                m_FloatBiosItems.Add(ItemId.QPI_VOLTAGE, BiosImplementationType.BiosImplementationType_VCCQPI);
                m_FloatBiosItems.Add(ItemId.MEMORY_VOLTAGE, BiosImplementationType.BiosImplementationType_VDDQ_TX_IO);
                m_FloatBiosItems.Add(ItemId.PCIE_FREQUENCY, BiosImplementationType.BiosImplementationType_PciClockRatio);
                m_FloatBiosItems.Add(ItemId.HOST_CLOCK_FREQUENCY, BiosImplementationType.BiosImplementationType_BusSpeed);
                m_FloatBiosItems.Add(ItemId.REFERENCE_FREQUENCY, BiosImplementationType.BiosImplementationType_BusSpeedClk2);
                // Turbo ratio items map one-to-one onto the per-core-count BIOS types
                // MaxTurboFrequency1 through MaxTurboFrequency6.
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_ClockFrequencyMax0, BiosImplementationType.BiosImplementationType_MaxTurboFrequency);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO, BiosImplementationType.BiosImplementationType_MaxTurboFrequency1);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO, BiosImplementationType.BiosImplementationType_MaxTurboFrequency2);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO, BiosImplementationType.BiosImplementationType_MaxTurboFrequency3);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO, BiosImplementationType.BiosImplementationType_MaxTurboFrequency4);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO, BiosImplementationType.BiosImplementationType_MaxTurboFrequency5);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO, BiosImplementationType.BiosImplementationType_MaxTurboFrequency6);
                // Power items come in groups: TDP, then PowerLimit1 with its time, then
                // PowerLimit2 with its time, then the two Tau values.
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_Power, BiosImplementationType.BiosImplementationType_TDP);
                m_FloatBiosItems.Add(ItemId.TURBO_MODE_POWER_MAX, BiosImplementationType.BiosImplementationType_PowerLimit1);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_PowerLimitTime, BiosImplementationType.BiosImplementationType_PowerLimitTime1);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_PowerLimitBoost, BiosImplementationType.BiosImplementationType_PowerLimit2);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_PowerLimitBoostTime, BiosImplementationType.BiosImplementationType_PowerLimit2Time);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_Tau, BiosImplementationType.BiosImplementationType_Tau);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_TauBoost, BiosImplementationType.BiosImplementationType_Tau2);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_VccCstate, BiosImplementationType.BiosImplementationType_CstateVoltageMinimum);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_VccCstateOn, BiosImplementationType.BiosImplementationType_CstateVoltageMaximum);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_VccCstatePll, BiosImplementationType.BiosImplementationType_CstateVoltagePll);
                m_FloatBiosItems.Add(ItemId.ItemId_CPU_VccCstatePllNoPmBus, BiosImplementationType.BiosImplementationType_CstateVoltagePllNoPmbus);

                // fill in int bios hashtable
                m_IntBiosItems.Add(ItemId.ItemId_Memory_GraphicsRefreshRate, BiosImplementationType.BiosImplementationType_MemoryGTRefreshRate);
                // Int BIOS entry values arrive as floats and are truncated toward zero by an (int)
                // cast in _InitializeBiosData.
                m_IntBiosItems.Add(ItemId.ItemId_Memory_ExtendedRefreshRange, BiosImplementationType.BiosImplementationType_MemoryExtRefreshRange);
                m_IntBiosItems.Add(ItemId.ItemId_Memory_ImrOperatingMode, BiosImplementationType.BiosImplementationType_ImrOperatingMode);
                m_IntBiosItems.Add(ItemId.ItemId_CPU_Hitme, BiosImplementationType.BiosImplementationType_HitMe);
                m_IntBiosItems.Add(ItemId.ItemId_Memory_AllocationPolicy, BiosImplementationType.BiosImplementationType_MemoryAllocPolicy);
                m_IntBiosItems.Add(ItemId.ItemId_Memory_AllocationSize, BiosImplementationType.BiosImplementationType_MemoryAllocSize); 
                m_IntBiosItems.Add(ItemId.ItemId_Memory_AllocationGranularity, BiosImplementationType.BiosImplementationType_MemoryAllocGranularity);
                m_IntBiosItems.Add(ItemId.ItemId_Memory_AllocationMode, BiosImplementationType.BiosImplementationType_MemoryAllocMode);
                m_IntBiosItems.Add(ItemId.ItemId_CPU_LocalityDisable, BiosImplementationType.BiosImplementationType_SncEnable);
                // TURBO_MODE_ENABLE is listed as an int item, not a bool item, so its entries keep
                // their numeric values instead of being collapsed to true or false.
                m_IntBiosItems.Add(ItemId.TURBO_MODE_ENABLE, BiosImplementationType.BiosImplementationType_Turbo);
                m_IntBiosItems.Add(ItemId.ItemId_CPU_TurboRatioLimitSelect, BiosImplementationType.BiosImplementationType_TurboRatioLimiYSelect);
                m_IntBiosItems.Add(ItemId.ItemId_CPU_PStateDomains, BiosImplementationType.BiosImplementationType_PstateDomains);
                m_IntBiosItems.Add(ItemId.ItemId_CPU_HyperThreading, BiosImplementationType.BiosImplementationType_HyperThreading);

                // Created unconditionally. AcpiThermalInfo reads ranges through it, and the
                // thermal getters query it directly for temperature, voltage and fan device
                // arrays.
                m_AcpiThermalDevice = new ACPIThermalDeviceClass();
                if (m_PerfTuneConfig != null)
                {
                    // Same null-config fallback as for Heceta, with ManualTune passed only when a
                    // config object exists.
                    m_AcpiThermalInfo = AcpiThermalInfo.GetAcpiThermalInfo(m_PerfTuneConfig.ManualTune, m_AcpiThermalDevice);
                }
                else
                {
                    m_AcpiThermalInfo = AcpiThermalInfo.GetAcpiThermalInfo(null, m_AcpiThermalDevice);
                }

                // Read last. GetThermalFloat consults it only when neither Heceta nor ACPI has
                // claimed a memory temperature item.
                m_DimmThermalSensorInfo = ThermalSensorInfo.GetThermalSensorInfo();
            }
            catch (Exception exception)
            {
                // The original exception is kept as InnerException, so the log can still show
                // which stage failed.
                throw new VirtualDeviceException("Device Detection Failure", exception);
            }
            ExceptionHandling.Log(EventLogEntryType.Information, "HW_DETECT: EXIT", null);
        }

        /// <summary>
        /// Settable clock items with a detected device become SMBus block items. A known clock item
        /// whose device is missing returns null, monitor items become unbounded derived monitors,
        /// and anything else throws. With exactly one setting entry the second constructor argument
        /// is false, just as a single GPIO entry makes an IO voltage item non-writable.
        /// </summary>
        public void GetClockData(ItemId item, out IItemData<float> itemData)
        {
            if (m_FloatClockItems.ContainsKey(item))
            {
                // ensure clock type item is present
                if (m_SmbusClockDevices[m_FloatClockItems[item]] == null)
                {
                    // Returning null instead of throwing tells the caller that the item is known
                    // but this board has no device for it.
                    itemData = null;
                    return;
                }

                SmbusBlockItemData<float> clockItem;
                if (m_SmbusClockDevices[m_FloatClockItems[item]].SettingsEntryCount == 1)
                {
                    clockItem = new SmbusBlockItemData<float>(item, false, false, SettingModes.NoPverifyNoRestore);
                }
                else
                {
                    clockItem = new SmbusBlockItemData<float>(item, true, false, SettingModes.NoPverifyNoRestore);
                }

                // Passing null for the int item selects the float branch throughout
                // _InitializeSmbusClockData.
                _InitializeSmbusClockData(null, clockItem, m_FloatClockItems[item]);
                itemData = clockItem;
            }
            else if (m_FloatClockMonitors.Contains(item))
            {
                // Single.MinValue to Single.MaxValue applies no range limit to derived monitors.
                DerivedMonitorItemData<float> clockItem = new DerivedMonitorItemData<float>(item, Single.MinValue, Single.MaxValue);
                itemData = clockItem;
            }
            else
            {
                throw new DeviceNotPresentException("Unknown or Unsupported clock ItemId requested");
            }
        }

        /// <summary>
        /// Returns false and leaves the outputs as RESERVED_ITEM_DEPENDENCY_UNKNOWN, 0 and 0 when no derivation
        /// applies. Callers must check the return value before using the ratio.
        /// </summary>
        public bool GetDerivedClockData(ItemId item, out ItemId derivingItem, out float ratio, out int precision)
        {
            bool isGetDerivedClock = false;
            derivingItem = ItemId.RESERVED_ITEM_DEPENDENCY_UNKNOWN;
            ratio = 0;
            precision = 0;

            // Derivation is considered only when no dedicated PCIe clock device exists. If one is
            // present, the method returns false even when a BCLK is marked PciDerivedClock.
            if (m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_PCIE] == null)
            {
                // BCLK1 is checked before BCLK2, so if both report PciDerivedClock,
                // HOST_CLOCK_FREQUENCY wins. Example: PCIe absent, BCLK1 present with
                // PciDerivedClock true and PciClockRatio 4 gives true, HOST_CLOCK_FREQUENCY, 4 and
                // precision 2.
                if ((m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_BCLK1] != null) &&
                    (m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_BCLK1].PciDerivedClock))
                {
                    derivingItem = ItemId.HOST_CLOCK_FREQUENCY;
                    // The ratio comes from the BCLK device itself, not from any table in this
                    // class.
                    ratio = m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_BCLK1].PciClockRatio;
                    precision = 2; // hard-coded for 2 digits of precision for now
                    isGetDerivedClock = true;
                }
                else if ((m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_BCLK2] != null) &&
                         (m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_BCLK2].PciDerivedClock))
                {
                    derivingItem = ItemId.REFERENCE_FREQUENCY;
                    ratio = m_SmbusClockDevices[ClockImplementationType.ClockImplementationType_BCLK2].PciClockRatio;
                    precision = 2; // hard-coded for 2 digits of precision for now
                    isGetDerivedClock = true;
                }
            }

            return isGetDerivedClock;
        }

        /// <summary>
        /// Returns null when ProcessorDetails reports turbo mode as unsupported. Otherwise
        /// ProcessorTypeDetection fills an MSR item through its out parameter. Unlike the bool
        /// overload, exceptions from detection reach the caller.
        /// </summary>
        public void GetProcessorData(ItemId item, out IItemData<float> itemData)
        {
            itemData = null;
            if (ProcessorDetails.IsTurboModeSupported())
            {
                MsrItemData<float> processorData = new MsrItemData<float>(item, false, false, SettingModes.NoPverifyNoRestore);
                m_ProcessorDetection.InitializeProcessorData(item, out processorData);
                itemData = processorData;
            }
        }

        /// <summary>
        /// Same as the float overload, except that DeviceNotPresentException is logged as a warning
        /// and turned into a null result. Other exception types still propagate.
        /// </summary>
        public void GetProcessorData(ItemId item, out IItemData<bool> itemData)
        {
            itemData = null;
            try
            {
                if (ProcessorDetails.IsTurboModeSupported())
                {
                    MsrItemData<bool> processorData = new MsrItemData<bool>(item, false, false, SettingModes.NoPverifyNoRestore);
                    m_ProcessorDetection.InitializeProcessorData(item, out processorData);
                    itemData = processorData;
                }
            }
            catch (DeviceNotPresentException dx)
            {
                ExceptionHandling.Log(EventLogEntryType.Warning, String.Format("GetProcessorData(item_id={0}): Device not present", item), dx);
                itemData = null;
            }
        }

        /// <summary>
        /// Loads one SMBus clock item: block size and bit span, then the bus address, then one
        /// setting/value pair per table entry, then auto-mode data. Exactly one of intItem and
        /// floatItem is expected to be non-null. Because intItem is tested first, only intItem
        /// would be loaded if both were set.
        /// </summary>
        private void _InitializeSmbusClockData(SmbusBlockItemData<Int32> intItem, SmbusBlockItemData<float> floatItem, ClockImplementationType clockType)
        {
            byte SettingByteCount, SettingStartBit, SettingEndBit;

            // The byte count and the start and end bits describe where the setting sits in the
            // SMBus block. They are loaded before any setting pairs are added.
            m_SmbusClockDevices[clockType].GetInitByteCountData(out SettingByteCount, out SettingStartBit, out SettingEndBit);
            if (intItem != null)
            {
                intItem.LoadSmbusBlockSizeInit(SettingByteCount, SettingStartBit, SettingEndBit);
                intItem.LoadSmbusAddress(m_SmbusClockDevices[clockType].SmbusAddress);
            }
            else
            {
                floatItem.LoadSmbusBlockSizeInit(SettingByteCount, SettingStartBit, SettingEndBit);
                floatItem.LoadSmbusAddress(m_SmbusClockDevices[clockType].SmbusAddress);
            }

            SmbusBlockSettingsInitData initItem;
            float value;
            int intValue;

            // With zero entries the loop body never runs, and only auto-mode data is loaded into
            // the item.
            UInt16 numEntries = m_SmbusClockDevices[clockType].SettingsEntryCount;

            for (UInt16 entry = 0; entry < numEntries; entry++)
            {
                UInt16 dataByte;
                System.Array settingEntryBytes, settingEntryMaskBytes;
                System.Array settingEntryValueBytes, settingEntryVerifyBytes;

                // Each entry yields a value plus four byte arrays: the block bytes, the mask, the
                // value bytes and the verify bytes. They are passed unchanged into
                // SmbusBlockSettingsInitData.
                m_SmbusClockDevices[clockType].GetSettingEntryEx(entry, out value, out dataByte,
                    out settingEntryBytes, out settingEntryMaskBytes,
                    out settingEntryValueBytes, out settingEntryVerifyBytes);

                initItem = new SmbusBlockSettingsInitData(settingEntryBytes, settingEntryMaskBytes, settingEntryValueBytes, settingEntryVerifyBytes);
                if (intItem != null)
                {
                    // The (int) cast truncates toward zero, so 133.9 becomes 133. The auto-mode
                    // value below uses Convert.ToInt32 instead, which rounds to nearest with ties
                    // to even: 133.5 becomes 134 and 132.5 becomes 132.
                    intValue = (int)value;
                    intItem.LoadNewSettingValuePair(initItem, intValue);
                }
                else
                {
                    floatItem.LoadNewSettingValuePair(initItem, value);
                }
            }

            // Automode data is optional.
            // The returned value from BIOS Automode is set to NaN if Automode is not enabled.
            System.Array settingEntryAutoBytes, settingEntryAutoMaskBytes;
            System.Array settingEntryAutoValueBytes, settingEntryAutoVerifyBytes;

            // Queried after all entries. For float items, the NaN described above is passed
            // through as the auto-mode value.
            m_SmbusClockDevices[clockType].GetAutoModeInfoEx(out value,
                out settingEntryAutoBytes, out settingEntryAutoMaskBytes,
                out settingEntryAutoValueBytes, out settingEntryAutoVerifyBytes);

            initItem = new SmbusBlockSettingsInitData(settingEntryAutoBytes, settingEntryAutoMaskBytes, settingEntryAutoValueBytes, settingEntryAutoVerifyBytes);
            if (intItem != null)
            {
                intValue = Convert.ToInt32(value);
                intItem.LoadAutoModeData(initItem, intValue);
            }
            else
            {
                floatItem.LoadAutoModeData(initItem, value);
            }
        }

        /// <summary>
        /// Mapped items go to the SMBus device if one exists, otherwise to GPIO; a mapped item with
        /// neither device returns null. Unmapped items inside the voltage monitor range use Heceta
        /// ranges when Heceta exists, otherwise ACPI when ACPI reports the device. Everything else
        /// throws DeviceNotPresentException.
        /// </summary>
        public void GetVoltageData(ItemId item, out IItemData<float> itemData)
        {
            itemData = null;

            SmbusByteItemData<float> voltageItem;
            // Offset of the item from the first voltage monitor, used as the ACPI device index;
            // for example, RESERVED_MONITOR_VOLT_START + 3 gives 3. It is used only on the ACPI
            // path, which is reached only for items inside that range.
            UInt32 index = (uint)(item - ItemId.RESERVED_MONITOR_VOLT_START);
            if (m_FloatVoltageItems.ContainsKey(item))
            {
                // ensure voltage type item is present
                if ((m_SmbusVoltageDevices[m_FloatVoltageItems[item]] == null) &&
                    (m_GpioVoltageDevices[m_FloatVoltageItems[item]] == null))
                {
                    itemData = null;
                    return;
                }

                // SMBus takes precedence. The constructor's conflict check makes the GPIO entry
                // for the same type null whenever this one is set.
                if (m_SmbusVoltageDevices[m_FloatVoltageItems[item]] != null)
                {
                    if (m_SmbusVoltageDevices[m_FloatVoltageItems[item]].SettingsEntryCount == 1)
                    {
                        voltageItem = new SmbusByteItemData<float>(item, false, false, SettingModes.NoPverifyNoRestore);
                    }
                    else
                    {
                        voltageItem = new SmbusByteItemData<float>(item, true, false, SettingModes.NoPverifyNoRestore);
                    }

                    _InitializeSmbusVoltageData(voltageItem, m_FloatVoltageItems[item]);
                    itemData = voltageItem;
                }
                else if (m_GpioVoltageDevices[m_FloatVoltageItems[item]] != null)
                {
                    // A single GPIO setting entry makes the item read-only, since there is only
                    // one value to choose; two or more entries allow writes.
                    bool isWritable = true;
                    if (m_GpioVoltageDevices[m_FloatVoltageItems[item]].SettingEntryCount == 1)
                    {
                        isWritable = false;
                    }
                    _InitializeIoVoltageData(m_FloatVoltageItems[item], item, isWritable, out itemData);
                }
            }
            else if (item >= ItemId.RESERVED_MONITOR_VOLT_START && item <= ItemId.RESERVED_MONITOR_VOLT_END)
            {
                // While Heceta exists, ACPI is never consulted for voltage monitors. An item that
                // Heceta has no range for returns null.
                if (m_Heceta != null)
                {
                    if (m_Heceta.Ranges.ContainsKey(item))
                    {
                        itemData = new HecetaTempVoltageMonitor(item,
                            m_Heceta.Ranges[item].Minimum,
                            m_Heceta.Ranges[item].Maximum,
                            m_Heceta.Ranges[item].NormalMin,
                            m_Heceta.Ranges[item].NormalMax,
                            m_Heceta.Ranges[item].LowDangerWarningThreshold,
                            m_Heceta.Ranges[item].HighDangerWarningThreshold);
                    }
                }
                else if ((m_AcpiThermalDevice != null) && (AcpiThermalInfo._IsDevicePresent(index, AcpiThermalInfo.AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_VOLTAGE_DEVICES, 0)))
                {
                    if (item >= ItemId.RESERVED_MONITOR_VOLT_START && item <= ItemId.RESERVED_MONITOR_VOLT_END)
                    {
                        // Any failure in the device query or the range lookup, including a missing
                        // Ranges key, is caught here and replaced by a new exception naming the
                        // item. The caught exception is not attached to it.
                        System.Array tempDevices = null;
                        try
                        {
                            m_AcpiThermalDevice.GetVoltageDeviceData(index, out tempDevices);
                            // An empty or null device array counts as failure, even though
                            // _IsDevicePresent reported the device present.
                            if ((tempDevices == null) || (tempDevices.Length == 0))
                            {
                                throw new Exception("No ACPI Thermal voltage devices found with ItemId: " + item.ToString());
                            }
                            itemData = new AcpiThermalFloatMonitor(item, 
                                m_AcpiThermalInfo.Ranges[item].Minimum, 
                                m_AcpiThermalInfo.Ranges[item].Maximum, 
                                m_AcpiThermalInfo.Ranges[item].NormalMin, 
                                m_AcpiThermalInfo.Ranges[item].NormalMax,
                                m_AcpiThermalInfo.Ranges[item].LowDangerWarningThreshold,
                                m_AcpiThermalInfo.Ranges[item].HighDangerWarningThreshold);
                        }
                        catch
                        {
                            throw new Exception("Unable to retrieve voltage devices for ItemId: " + item.ToString());
                        }
                    }
                    else
                    {
                        throw new Exception("Unhandled ItemId: " + item.ToString());
                    }
                }
            }
            else
            {
                throw new DeviceNotPresentException("Unknown or Unsupported Voltage ItemId requested");
            }
        }

        /// <summary>
        /// Builds an IO item for a GPIO voltage device. Each setting entry becomes a value paired
        /// with a list of mask, value and bit-number entries, and the port addressing mode is
        /// attached once all entries are loaded.
        /// </summary>
        private void _InitializeIoVoltageData(VoltageImplementationType voltageType, ItemId itemId, bool isWritable, out IItemData<float> itemData)
        {
            IIoItemData ioItemInit;
            UInt32 port, portIndex;
            byte ioRegSize, ioType;
            bool isIndexedPort;
            float value;

            UInt16 numEntries;
            // A single call returns the port or address, the IO type code, whether the port is
            // indexed, the index register and the register size in bits.
            m_GpioVoltageDevices[voltageType].GetGpioVoltageData(out port, out ioType, out isIndexedPort, out portIndex, out ioRegSize);

            // Register width comes from integer division by 8. Sizes 8 to 15 select byte, 16 to 23
            // select word and 32 to 39 select dword; for example, 16 / 8 = 2 picks ushort. Any
            // other size throws.
            switch (ioRegSize / 8)
            {
                case 1: //byte
                    IoItemData<byte, float> byteItem = new IoItemData<byte, float>(itemId, isWritable, false, SettingModes.NoPverifyNoRestore);
                    itemData = byteItem;
                    ioItemInit = byteItem;

                    numEntries = m_GpioVoltageDevices[voltageType].SettingEntryCount;
                    for (UInt16 entry = 0; entry < numEntries; entry++)
                    {
                        UInt16 numValues;
                        // A fresh init object is created per entry, because each setting value
                        // carries its own list of hardware bit patterns.
                        IoSettingsInitData<byte> initItem = new IoSettingsInitData<byte>();
                        m_GpioVoltageDevices[voltageType].GetSettingEntry(entry, out value, out numValues);

                        // Each value entry adds a mask, the bits to write and a bit number to the
                        // current setting's list.
                        for (byte index = 0; index < numValues; index++)
                        {
                            UInt32 entryMask;
                            UInt32 entryValue;
                            UInt32 bitNumber;

                            m_GpioVoltageDevices[voltageType].GetValueEntry(entry, index, out entryMask, out entryValue, out bitNumber);
                            // entryValue and bitNumber are cast to byte, keeping only their low 8
                            // bits; for example, 0x1FF becomes 0xFF. The mask is passed as the
                            // full UInt32.
                            initItem.hwValueEntries.Add(new IoDataEntry<byte>(entryMask, (byte)entryValue, (byte)bitNumber));
                        }

                        byteItem.LoadNewSettingValuePair(initItem, value);
                    }
                    break;

                case 2: //word
                    IoItemData<ushort, float> wordItem = new IoItemData<ushort, float>(itemId, isWritable, false, SettingModes.NoPverifyNoRestore);
                    itemData = wordItem;
                    ioItemInit = wordItem;

                    numEntries = m_GpioVoltageDevices[voltageType].SettingEntryCount;
                    for (UInt16 entry = 0; entry < numEntries; entry++)
                    {
                        UInt16 numValues;
                        IoSettingsInitData<ushort> initItem = new IoSettingsInitData<ushort>();
                        m_GpioVoltageDevices[voltageType].GetSettingEntry(entry, out value, out numValues);

                        for (byte index = 0; index < numValues; index++)
                        {
                            UInt32 entryMask;
                            UInt32 entryValue;
                            UInt32 bitNumber;

                            m_GpioVoltageDevices[voltageType].GetValueEntry(entry, index, out entryMask, out entryValue, out bitNumber);
                            // Same as the byte case, but truncated to 16 bits; for example,
                            // 0x1FFFF becomes 0xFFFF.
                            initItem.hwValueEntries.Add(new IoDataEntry<ushort>(entryMask, (ushort)entryValue, (ushort)bitNumber));
                        }

                        wordItem.LoadNewSettingValuePair(initItem, value);
                    }
                    break;

                case 4: //dword
                    IoItemData<uint, float> dwordItem = new IoItemData<uint, float>(itemId, isWritable, false, SettingModes.NoPverifyNoRestore);
                    itemData = dwordItem;
                    ioItemInit = dwordItem;

                    numEntries = m_GpioVoltageDevices[voltageType].SettingEntryCount;
                    for (UInt16 entry = 0; entry < numEntries; entry++)
                    {
                        UInt16 numValues;
                        IoSettingsInitData<uint> initItem = new IoSettingsInitData<uint>();
                        m_GpioVoltageDevices[voltageType].GetSettingEntry(entry, out value, out numValues);

                        for (byte index = 0; index < numValues; index++)
                        {
                            UInt32 entryMask;
                            UInt32 entryValue;
                            UInt32 bitNumber;

                            m_GpioVoltageDevices[voltageType].GetValueEntry(entry, index, out entryMask, out entryValue, out bitNumber);
                            // No cast is needed at dword width, because all three fields are
                            // already UInt32.
                            initItem.hwValueEntries.Add(new IoDataEntry<uint>(entryMask, entryValue, bitNumber));
                        }

                        dwordItem.LoadNewSettingValuePair(initItem, value);
                    }
                    break;

                default:
                    throw new Exception("Invalid size requested during IO Voltage Data initialization");
            }

            // Each matched case assigns ioItemInit and the default case throws, so this test
            // always passes here.
            if (ioItemInit != null)
            {
                // Indexed ports are checked first, so ioType is not examined for them.
                if (isIndexedPort)
                {
                    ioItemInit.LoadLegacyPortIndexIoData(port, portIndex); //Indexed Port Based IO
                }
                else if (ioType == IoTypePortBased)
                {
                    ioItemInit.LoadLegacyPortIoData(port); //Port Based IO
                }
                else if (ioType == IoTypeMemoryMapped)
                {
                    ioItemInit.LoadMemoryMappedIoData(port); //Memory Mapped IO
                }
                else
                {
                    // Reached when the port is not indexed and ioType is neither IoTypePortBased
                    // nor IoTypeMemoryMapped.
                    throw new Exception("IO Voltage Structure provided by BIOS is invalid!");
                }
            }
        }

        /// <summary>
        /// Loads the SMBus address first, then one setting/value pair per entry. Each entry is a
        /// sequence of SMBus writes, each with an address, command, byte count and a flag converted
        /// to bool.
        /// </summary>
        private void _InitializeSmbusVoltageData(SmbusByteItemData<float> voltageItem, VoltageImplementationType voltageType)
        {
            voltageItem.LoadSmbusAddress(m_SmbusVoltageDevices[voltageType].SmbusAddress);

            UInt32 numEntries = m_SmbusVoltageDevices[voltageType].SettingsEntryCount;
            for (UInt32 entry = 0; entry < numEntries; entry++)
            {
                float value;
                System.Array Icc_addr, Cmd, Bytecount, vflag;

                SmbusSettingsInitData<Byte> voltageInit = new SmbusSettingsInitData<Byte>();

                // The four arrays come back as System.Array and are copied into typed arrays, so
                // their elements can be read as byte and int.
                m_SmbusVoltageDevices[voltageType].GetByteSettingEntryEx(entry, out value, out Icc_addr, out Cmd, out Bytecount, out vflag);

                Byte[] ByteIcc_addr = new byte[Icc_addr.Length];
                Byte[] ByteCmd = new byte[Cmd.Length];
                Byte[] ByteBytecount = new byte[Bytecount.Length];
                int[] intVFlag = new int[vflag.Length];


                Icc_addr.CopyTo(ByteIcc_addr, 0);
                Cmd.CopyTo(ByteCmd, 0);
                Bytecount.CopyTo(ByteBytecount, 0);
                vflag.CopyTo(intVFlag, 0);

                // The loop length comes from Icc_addr, and the other three arrays are indexed in
                // step with it. They must therefore hold at least as many elements as Icc_addr.
                for (int settingCount = 0; settingCount < Icc_addr.Length; settingCount++)
                {
                    // Convert.ToBoolean maps 0 to false and any other int to true.
                    voltageInit.settings.Add(new SmbusSetting<byte>(ByteIcc_addr[settingCount], ByteCmd[settingCount], ByteBytecount[settingCount], Convert.ToBoolean(intVFlag[settingCount])));
                }

                voltageItem.LoadNewSettingValuePair(voltageInit, value);
            }
        }

        /// <summary>
        /// All three overloads share one shape. An unknown ItemId throws, a known item without a
        /// detected BIOS device returns null, and a DeviceNotPresentException during initialization
        /// is logged at Information level and yields null. A single setting entry produces an item
        /// with both flags false; two or more entries set both to true.
        /// </summary>
        public void GetBiosData(ItemId item, out IItemData<bool> itemData)
        {
            IItemData<bool> bios;
            if (m_BoolBiosItems.ContainsKey(item))
            {
                // ensure voltage type item is present
                if (m_BiosSettingDevices[m_BoolBiosItems[item]] == null)
                {
                    itemData = null;
                    return;
                }

                if (m_BiosSettingDevices[m_BoolBiosItems[item]].SettingEntryCount == 1)
                {
                    bios = new BiosItemData<bool>(item, false, false);
                }
                else
                {
                    bios = new BiosItemData<bool>(item, true, true);
                }
                try
                {
                    // Only the bool slot is filled, which selects the bool conversion inside
                    // _InitializeBiosData.
                    _InitializeBiosData(null, null, (BiosItemData<bool>)bios, m_BoolBiosItems[item]);
                }
                catch (DeviceNotPresentException dx)
                {
                    bios = null;
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("BIOS_SETTING[{0}, BOOL] failed initialization.", item), dx);
                }
            }
            else
            {
                throw new DeviceNotPresentException("Unknown ItemId requested from GetBiosData: " + item.ToString());
            }
            itemData = bios;
        }

        /// <summary>
        /// Float overload: entry values are loaded exactly as stored in the setting device.
        /// </summary>
        public void GetBiosData(ItemId item, out IItemData<float> itemData)
        {
            IItemData<float> bios;
            if (m_FloatBiosItems.ContainsKey(item))
            {
                // ensure voltage type item is present
                if (m_BiosSettingDevices[m_FloatBiosItems[item]] == null)
                {
                    itemData = null;
                    return;
                }

                if (m_BiosSettingDevices[m_FloatBiosItems[item]].SettingEntryCount == 1)
                {
                    bios = new BiosItemData<float>(item, false, false);
                }
                else
                {
                    bios = new BiosItemData<float>(item, true, true);
                }
                try
                {
                    _InitializeBiosData((BiosItemData<float>)bios, null, null, m_FloatBiosItems[item]);
                }
                catch (DeviceNotPresentException dx)
                {
                    bios = null;
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("BIOS_SETTING[{0}, FLOAT] failed initialization.", item), dx);
                }
            }
            else
            {
                throw new DeviceNotPresentException("Unknown ItemId requested from GetBiosData:" + item.ToString());
            }
            itemData = bios;
        }

        /// <summary>
        /// Int overload: entry values are truncated toward zero by (int), so 2.7 becomes 2 and -2.7
        /// becomes -2.
        /// </summary>
        public void GetBiosData(ItemId item, out IItemData<Int32> itemData)
        {
            IItemData<Int32> bios;
            if (m_IntBiosItems.ContainsKey(item))
            {
                // ensure voltage type item is present
                if (m_BiosSettingDevices[m_IntBiosItems[item]] == null)
                {
                    itemData = null;
                    return;
                }

                if (m_BiosSettingDevices[m_IntBiosItems[item]].SettingEntryCount == 1)
                {
                    bios = new BiosItemData<Int32>(item, false, false);
                }
                else
                {
                    bios = new BiosItemData<Int32>(item, true, true);
                }
                try
                {
                    _InitializeBiosData(null, (BiosItemData<Int32>)bios, null, m_IntBiosItems[item]);
                }
                catch (DeviceNotPresentException dx)
                {
                    bios = null;
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("BIOS_SETTING[{0}, INT] failed initialization.", item), dx);
                }
            }
            else
            {
                throw new DeviceNotPresentException("Unknown ItemId requested from GetBiosData");
            }

            itemData = bios;
        }

        /// <summary>
        /// Loads every setting entry into the one non-null item, then attaches data type,
        /// implementation type, default and boot-time value. If all three items are null and there
        /// is at least one entry, DeviceNotPresentException is thrown, and the GetBiosData
        /// overloads turn it into null.
        /// </summary>
        private void _InitializeBiosData(BiosItemData<float> biosFloatItem, BiosItemData<Int32> biosIntItem, BiosItemData<bool> biosBoolItem, BiosImplementationType biosType)
        {
            UInt16 numEntries = m_BiosSettingDevices[biosType].SettingEntryCount;
            float value;
            // After the loop, dataType holds the value from the last entry read. It stays 0 when
            // there are no entries, and the second stage casts it to BiosDataType either way.
            byte dataType = 0;
            for (UInt16 entry = 0; entry < numEntries; entry++)
            {
                m_BiosSettingDevices[biosType].GetSettingEntry(entry, out value, out dataType);
                if (biosFloatItem != null)
                {
                    biosFloatItem.LoadNewSettingValuePair(entry, value);
                }
                else if (biosIntItem != null)
                {
                    biosIntItem.LoadNewSettingValuePair(entry, (int)value);
                }
                else if (biosBoolItem != null)
                {
                    Boolean boolValue = false;
                    //Right now BIOS indicates 0 as current state but a positive number 
                    //when turned on, so make that a generic number, no longer a mask
                    switch (dataType)
                    {
                        // Data type 5 forces true regardless of value, and 6 forces false. Any
                        // other type maps value 0 to false and nonzero to true; for example, value
                        // 3 with type 0 gives true.
                        case 5://BIOS_SETTING_COUNT:
                            boolValue = true;
                            break;
                        case 6://BIOS_READ_ONLY:
                            boolValue = false;
                            break;
                        default:
                            if (value == 0)
                            {
                                boolValue = false;
                            }
                            else
                            {
                                boolValue = true;
                            }
                            break;
                    }

                    biosBoolItem.LoadNewSettingValuePair(entry, boolValue);
                }
                else
                {
                    throw new DeviceNotPresentException("Unknown BIOS type.");
                }
            }

            // Read the bios settings currently active at UEFI.
            try
            {
                // Any failure from here on, in the control object or in the Load calls, is
                // rethrown as DeviceNotPresentException with the original exception inside.
                BiosSettingControlClass biosControl = new BiosSettingControlClass();
                ushort valueAtBoot = 0;

                if (biosFloatItem != null)
                {
                    biosFloatItem.LoadBiosDataType((BiosDataType)dataType);
                    biosFloatItem.LoadBiosImplementationType(biosType);
                    biosFloatItem.LoadDefaultSetting(m_BiosSettingDevices[biosType].DefaultSetting);
                    // valueAtBoot starts at 0 and is passed by ref; whatever
                    // ReadSettingActiveAtBoot leaves in it goes to LoadValueAtBoot.
                    biosControl.ReadSettingActiveAtBoot((byte)biosType, ref valueAtBoot);
                    biosFloatItem.LoadValueAtBoot(valueAtBoot);
                    // The log line pairs the raw default and boot values with the item's converted
                    // SystemDefaultValue and ValueOnBoot, printing "null" where a converted value
                    // is absent.
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("INIT_BIOS_DATA_FLOAT (biostype={0}, DefaultValue=[{1},{2}], ValueAtBoot=[{3},{4}])",
                                                                                      biosType, m_BiosSettingDevices[biosType].DefaultSetting, biosFloatItem.SystemDefaultValue != null ? biosFloatItem.SystemDefaultValue.ToString() : "null", valueAtBoot, biosFloatItem.ValueOnBoot != null ? biosFloatItem.ValueOnBoot.ToString() : "null"), null);
                }
                else if (biosIntItem != null)
                {
                    biosIntItem.LoadBiosDataType((BiosDataType)dataType);
                    biosIntItem.LoadBiosImplementationType(biosType);
                    biosIntItem.LoadDefaultSetting(m_BiosSettingDevices[biosType].DefaultSetting);
                    biosControl.ReadSettingActiveAtBoot((byte)biosType, ref valueAtBoot);
                    biosIntItem.LoadValueAtBoot(valueAtBoot);
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("INIT_BIOS_DATA_INT (biostype={0}, DefaultValue=[{1},{2}], ValueAtBoot=[{3},{4}])",
                                                                                      biosType, m_BiosSettingDevices[biosType].DefaultSetting, biosIntItem.SystemDefaultValue != null ? biosIntItem.SystemDefaultValue.ToString() : "null", valueAtBoot, biosIntItem.ValueOnBoot != null ? biosIntItem.ValueOnBoot.ToString() : "null"), null);
                }
                else if (biosBoolItem != null)
                {
                    biosBoolItem.LoadBiosDataType((BiosDataType)dataType);
                    biosBoolItem.LoadBiosImplementationType(biosType);
                    biosBoolItem.LoadDefaultSetting(m_BiosSettingDevices[biosType].DefaultSetting);
                    biosControl.ReadSettingActiveAtBoot((byte)biosType, ref valueAtBoot);
                    biosBoolItem.LoadValueAtBoot(valueAtBoot);
                    ExceptionHandling.Log(EventLogEntryType.Information, String.Format("INIT_BIOS_DATA_BOOL (biostype={0}, DefaultValue=[{1},{2}], ValueAtBoot=[{3},{4}])",
                                                                                      biosType, m_BiosSettingDevices[biosType].DefaultSetting, biosBoolItem.SystemDefaultValue != null ? biosBoolItem.SystemDefaultValue.ToString() : "null", valueAtBoot, biosBoolItem.ValueOnBoot != null ? biosBoolItem.ValueOnBoot.ToString() : "null"), null);
                }

            }
            catch (Exception dx)
            {
                throw new DeviceNotPresentException("BIOS Setting Initialization Failure for Implementation Type: " + biosType.ToString(), dx);
            }  
        }

        /// <summary>
        /// No detection state is consulted, so any ItemId with a struct, IComparable value type
        /// gets a disk-backed item.
        /// </summary>
        public void GetFromDisk<T>(ItemId item_id, out IItemData<T> itemData) where T : struct, IComparable
        {
            itemData = new DiskItemData<T>(item_id, true, false);
        }

        /// <summary>
        /// Only Heceta supplies bool thermal items, so without Heceta the result is null for any
        /// item. With Heceta, fan off-mode items get an item only when writable and reboot-required
        /// data exist, and any other item throws.
        /// </summary>
        public void GetThermalBool(ItemId item, out IItemData<bool> itemData)
        {
            itemData = null;
            if (m_Heceta != null)
            {
                if (item >= ItemId.FANCONTROLLER_00_OFFMODE && item <= ItemId.FANCONTROLLER_07_OFFMODE)
                {
                    if ((m_Heceta != null) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)))
                    {
                        // The fan controller key is the item's offset from
                        // FANCONTROLLER_00_OFFMODE; for example, an item three past it uses key 3
                        // in both mapping tables.
                        itemData = new HecetaDutyCycleOffSetting(item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item],
                            m_Heceta.MappingFanControllerToTempUsages[(byte)(item - ItemId.FANCONTROLLER_00_OFFMODE)],
                            m_Heceta.MappingFanControllerToFans[(byte)(item - ItemId.FANCONTROLLER_00_OFFMODE)]);
                    }
                }
                else
                {
                    throw new Exception("Unhandled ItemId: " + item.ToString());
                }
            }
        }

        /// <summary>
        /// Same shape as GetThermalBool, but for the single THERMAL_MODE item.
        /// </summary>
        public void GetThermalTcm(ItemId item, out IItemData<ThermalControlMode> itemData)
        {
            itemData = null;
            if(m_Heceta != null)
            {
                if(item == ItemId.THERMAL_MODE)
                {
                    if ((m_Heceta != null) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)))
                    {
                        itemData = new HecetaOperatingModeSetting(item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item]);
                    }
                }
                else
                {
                    throw new Exception("Unhandled ItemId: " + item.ToString());
                }
            }
        }

        /// <summary>
        /// Resolves a float thermal item in three tiers: Heceta if present, else ACPI if
        /// _IsDevicePresent confirms the index and sub-index, else the DIMM sensor fallback for
        /// memory items. If no tier claims the item, itemData stays null.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void GetThermalFloat(ItemId item, out IItemData<float> itemData)
        {
            itemData = null;
            // Default ACPI index: the offset from the first temperature monitor. The switch
            // overwrites it for items that have fixed ACPI slots.
            UInt32 index = (uint)(item - ItemId.RESERVED_MONITOR_TEMPERATURE_START);
            int thermalSubIndex = 0;
            switch (item)
            {
                // PCH uses the AMBIENT_PCH index. The three special-purpose items share the
                // SPECIAL_PURPOSE index and differ only by sub-index.
                case ItemId.PCH_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.AMBIENT_PCH;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_PCH;
                        break;
                    }
                case ItemId.ItemId_Thermal_SpecialPurposeAmbAirTemp:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.SPECIAL_PURPOSE;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_AMBIENT_AIR_SETPOINT;
                        break;
                    }
                case ItemId.ItemId_Thermal_SpecialPurposeExhaustTemp:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.SPECIAL_PURPOSE;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_EXHAUST_AIR;
                        break;
                    }
                case ItemId.ItemId_Thermal_SpecialPurposeTriggerTemp:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.SPECIAL_PURPOSE;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_ZONE;
                        break;
                    }
                // The four CPU core monitors share the CPU_TDP index, with sub-indices
                // TEMPERATURE_CPU_TDP through TEMPERATURE_CPU_TDP_3.
                case ItemId.CPU_CORE_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.CPU_TDP;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_CPU_TDP;
                        break;
                    }
                case ItemId.CPU_CORE2_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.CPU_TDP;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_CPU_TDP_1;
                        break;
                    }
                case ItemId.CPU_CORE3_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.CPU_TDP;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_CPU_TDP_2;
                        break;
                    }
                case ItemId.CPU_CORE4_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.CPU_TDP;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_CPU_TDP_3;
                        break;
                    }
                // MEM through MEM8 map to memory channels 0 through 7 under the MEMORY index.
                case ItemId.MEM_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_0;
                        break;
                    }
                case ItemId.MEM2_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_1;
                        break;
                    }
                case ItemId.MEM3_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_2;
                        break;
                    }
                case ItemId.MEM4_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_3;
                        break;
                    }
                case ItemId.MEM5_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_4;
                        break;
                    }
                case ItemId.MEM6_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_5;
                        break;
                    }
                case ItemId.MEM7_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_6;
                        break;
                    }
                case ItemId.MEM8_TEMPERATURE_MONITOR:
                    {
                        index = (uint)AcpiThermalInfo.AcpiThermalSpecialIndex.MEMORY;
                        thermalSubIndex = (int)AcpiThermalInfo.AcpiThermalTempSubIndex.TEMPERATURE_MEMORY_CH_7;
                        break;
                    }
                default:
                    {
                        // All other items keep sub-index 0 together with the offset index computed
                        // above.
                        thermalSubIndex = 0;
                        break;
                    }
            }

            if (m_Heceta != null)
            {
                // With Heceta present, these items return null without reaching ACPI. The PCH,
                // first CPU core and first memory monitors are not in this list and continue to
                // the range checks below.
                if (item == ItemId.ItemId_Thermal_SpecialPurposeTriggerTemp ||
                    item == ItemId.ItemId_Thermal_SpecialPurposeExhaustTemp ||
                    item == ItemId.ItemId_Thermal_SpecialPurposeAmbAirTemp ||
                    item == ItemId.CPU_CORE2_TEMPERATURE_MONITOR ||
                    item == ItemId.CPU_CORE3_TEMPERATURE_MONITOR ||
                    item == ItemId.CPU_CORE4_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM2_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM3_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM4_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM5_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM6_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM7_TEMPERATURE_MONITOR ||
                    item == ItemId.MEM8_TEMPERATURE_MONITOR)
                {
                    return;
                }
                else if (item >= ItemId.FANCONTROLLER_00_DC_MANUAL && item <= ItemId.FANCONTROLLER_07_DC_MANUAL)
                {
                    // Manual duty-cycle items need range, writable and reboot data plus a fan
                    // mapping for their controller index. A missing key yields null rather than an
                    // exception.
                    if ((m_Heceta.Ranges.ContainsKey(item)) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)) &&
                       (m_Heceta.MappingFanControllerToFans.ContainsKey((byte)(item - ItemId.FANCONTROLLER_00_DC_MANUAL))))
                    {
                        itemData = new HecetaFanControllerSetting(
                            m_Heceta.Ranges[item].Minimum,
                            m_Heceta.Ranges[item].Maximum,
                            item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item],
                            m_Heceta.MappingFanControllerToFans[(byte)(item - ItemId.FANCONTROLLER_00_DC_MANUAL)]);
                    }
                }
                else if (item >= ItemId.FANCONTROLLER_00_DC_MIN && item <= ItemId.FANCONTROLLER_07_DC_MIN)
                {
                    // Min and max duty-cycle items also need a temperature-usage mapping. Both
                    // build the same setting type and differ only by ItemId.
                    if ((m_Heceta.Ranges.ContainsKey(item)) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)) &&
                        (m_Heceta.MappingFanControllerToFans.ContainsKey((byte)(item - ItemId.FANCONTROLLER_00_DC_MIN))) &&
                        (m_Heceta.MappingFanControllerToTempUsages.ContainsKey((byte)(item - ItemId.FANCONTROLLER_00_DC_MIN))))
                    {
                        itemData = new HecetaAutoFanControllerSetting(
                            m_Heceta.Ranges[item].Minimum,
                            m_Heceta.Ranges[item].Maximum,
                            item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item],
                            m_Heceta.MappingFanControllerToFans[(byte)(item - ItemId.FANCONTROLLER_00_DC_MIN)],
                            m_Heceta.MappingFanControllerToTempUsages[(byte)(item - ItemId.FANCONTROLLER_00_DC_MIN)]);
                    }
                }
                else if (item >= ItemId.FANCONTROLLER_00_DC_MAX && item <= ItemId.FANCONTROLLER_07_DC_MAX)
                {
                    if ((m_Heceta.Ranges.ContainsKey(item)) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)) &&
                        (m_Heceta.MappingFanControllerToFans.ContainsKey((byte)(item - ItemId.FANCONTROLLER_00_DC_MAX))) &&
                        (m_Heceta.MappingFanControllerToTempUsages.ContainsKey((byte)(item - ItemId.FANCONTROLLER_00_DC_MAX))))
                    {
                        itemData = new HecetaAutoFanControllerSetting(
                            m_Heceta.Ranges[item].Minimum,
                            m_Heceta.Ranges[item].Maximum,
                            item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item],
                            m_Heceta.MappingFanControllerToFans[(byte)(item - ItemId.FANCONTROLLER_00_DC_MAX)],
                            m_Heceta.MappingFanControllerToTempUsages[(byte)(item - ItemId.FANCONTROLLER_00_DC_MAX)]);
                    }
                }
                else if (item >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN && item <= ItemId.TEMP_GPU_HCTA_MIN)
                {
                    // Zone items use their offset from the first usage item as the zone mapping
                    // key; for example, the item two after TEMP_UNKNOWN_OTHER_HCTA_MIN uses key 2.
                    if ((m_Heceta.Ranges.ContainsKey(item)) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)) &&
                        (m_Heceta.MappingTempUsageToZoneIndex.ContainsKey((byte)(item - ItemId.TEMP_UNKNOWN_OTHER_HCTA_MIN))))
                    {
                        itemData = new HecetaZoneMinTempSetting(m_Heceta.Ranges[item].Minimum, m_Heceta.Ranges[item].Maximum, item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item]);
                    }
                }
                else if (item >= ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE && item <= ItemId.TEMP_GPU_HCTA_RANGE)
                {
                    // Range items need no Ranges entry, only writable, reboot and zone mapping
                    // data.
                    if ((m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)) &&
                        (m_Heceta.MappingTempUsageToZoneIndex.ContainsKey((byte)(item - ItemId.TEMP_UNKNOWN_OTHER_HCTA_RANGE))))
                    {
                        itemData = new HecetaZoneTempRangeSetting(item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item]);
                    }
                }
                else if (item >= ItemId.RESERVED_MONITOR_TEMPERATURE_START && item <= ItemId.RESERVED_MONITOR_TEMPERATURE_END)
                {
                    // Temperature and voltage monitors both become HecetaTempVoltageMonitor, built
                    // from the same six range fields.
                    if (m_Heceta.Ranges.ContainsKey(item))
                    {
                        itemData = new HecetaTempVoltageMonitor(item,
                            m_Heceta.Ranges[item].Minimum,
                            m_Heceta.Ranges[item].Maximum,
                            m_Heceta.Ranges[item].NormalMin,
                            m_Heceta.Ranges[item].NormalMax,
                            m_Heceta.Ranges[item].LowDangerWarningThreshold,
                            m_Heceta.Ranges[item].HighDangerWarningThreshold);
                    }
                }
                else if (item >= ItemId.RESERVED_MONITOR_VOLT_START && item <= ItemId.RESERVED_MONITOR_VOLT_END)
                {
                    if (m_Heceta.Ranges.ContainsKey(item))
                    {
                        itemData = new HecetaTempVoltageMonitor(item,
                            m_Heceta.Ranges[item].Minimum,
                            m_Heceta.Ranges[item].Maximum,
                            m_Heceta.Ranges[item].NormalMin,
                            m_Heceta.Ranges[item].NormalMax,
                            m_Heceta.Ranges[item].LowDangerWarningThreshold,
                            m_Heceta.Ranges[item].HighDangerWarningThreshold);
                    }
                }
                else if (item >= ItemId.TEMP_UNKNOWN_OTHER_ALLON && item <= ItemId.TEMP_GPU_ALLON)
                {
                    if ((m_Heceta.Ranges.ContainsKey(item)) && (m_Heceta.IsWritable.ContainsKey(item)) && (m_Heceta.RebootRequired.ContainsKey(item)) &&
                        (m_Heceta.MappingTempUsageToZoneIndex.ContainsKey((byte)(item - ItemId.TEMP_UNKNOWN_OTHER_ALLON))))
                    {
                        itemData = new HecetaZoneAllOnTempSetting(m_Heceta.Ranges[item].Minimum, m_Heceta.Ranges[item].Maximum, item, m_Heceta.IsWritable[item], m_Heceta.RebootRequired[item]);
                    }
                }
                else if (item >= ItemId.RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_START && item <= ItemId.RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_END)
                {
                    //ItemsIds not implemented or used
                    return;
                }
                else
                {
                    // Items outside every Heceta range throw here instead of falling through to
                    // ACPI.
                    throw new Exception("Unhandled ItemId: " + item.ToString());
                }
            }
            else if ((m_AcpiThermalDevice != null) && (AcpiThermalInfo._IsDevicePresent(index, AcpiThermalInfo.AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_TEMPERATURE_DEVICES, thermalSubIndex)))
            {
                // The ACPI tier accepts only items inside the temperature monitor range. An item
                // that passed the presence check but lies outside that range throws.
                if (item >= ItemId.RESERVED_MONITOR_TEMPERATURE_START && item <= ItemId.RESERVED_MONITOR_TEMPERATURE_END)
                {
                    System.Array tempDevices = null;
                    try
                    {
                        // Failures here, including a missing Ranges entry, are rethrown as a
                        // generic exception that names the item.
                        m_AcpiThermalDevice.GetTemperatureDeviceData(index, out tempDevices);
                        if ((tempDevices == null) || (tempDevices.Length == 0))
                        {
                            throw new Exception("No ACPI Thermal temperature devices found with ItemId: " + item.ToString());
                        }
                        // Seeing any memory monitor through ACPI records that the BIOS reports
                        // DIMM sensors. That disables the DIMM fallback below for the rest of this
                        // instance's life.
                        if (item == ItemId.MEM_TEMPERATURE_MONITOR ||
                            (item >= ItemId.MEM2_TEMPERATURE_MONITOR && item <= ItemId.MEM8_TEMPERATURE_MONITOR))
                        {
                            m_IsTSonDimmSupportedinBios = true;
                        }
                        itemData = new AcpiThermalFloatMonitor(item, 
                            m_AcpiThermalInfo.Ranges[item].Minimum, 
                            m_AcpiThermalInfo.Ranges[item].Maximum, 
                            m_AcpiThermalInfo.Ranges[item].NormalMin, 
                            m_AcpiThermalInfo.Ranges[item].NormalMax,
                            m_AcpiThermalInfo.Ranges[item].LowDangerWarningThreshold,
                            m_AcpiThermalInfo.Ranges[item].HighDangerWarningThreshold);
                    }
                    catch
                    {
                        throw new Exception("Unable to retrieve temperature devices for ItemId: " + item.ToString());
                    }
                }
                else
                {
                    throw new Exception("Unhandled ItemId: " + item.ToString());
                }
            }
            //Logic to check for DIMM TS-on.
            else if (m_IsTSonDimmSupportedinBios == false)
            {
                // The DIMM fallback applies only to memory monitors, and only while ACPI has not
                // yet reported one. Range limits still come from the ACPI thermal info.
                if (((item >= ItemId.MEM2_TEMPERATURE_MONITOR) && (item <= ItemId.MEM8_TEMPERATURE_MONITOR)) || (item == ItemId.MEM_TEMPERATURE_MONITOR))
                {
                    if (m_DimmThermalSensorInfo._IsDevicePresent(item))
                    {
                        itemData = new DimmTemperatureFloatMonitor(item,
                                m_AcpiThermalInfo.Ranges[item].Minimum,
                                m_AcpiThermalInfo.Ranges[item].Maximum,
                                m_AcpiThermalInfo.Ranges[item].NormalMin,
                                m_AcpiThermalInfo.Ranges[item].NormalMax,
                                m_AcpiThermalInfo.Ranges[item].LowDangerWarningThreshold,
                                m_AcpiThermalInfo.Ranges[item].HighDangerWarningThreshold);
                    }
                }
            }
        }

        /// <summary>
        /// Fan speed monitors follow the same Heceta-then-ACPI order. Range values are cast to
        /// ushort, which drops fractions; for example, 1250.7 becomes 1250.
        /// </summary>
        public void GetThermalDataFanSpeed(ItemId item, out IItemData<ushort> itemData)
        {
            itemData = null;
            // Offset from the first fan-speed monitor, used as the ACPI fan device index.
            UInt32 index = (uint)(item - ItemId.RESERVED_MONITOR_FAN_SPEED_START);
            if (m_Heceta != null)
            {
                if (item >= ItemId.RESERVED_MONITOR_FAN_SPEED_START && item <= ItemId.RESERVED_MONITOR_FAN_SPEED_END)
                {
                    // A Heceta fan item with no range entry yields null.
                    if (m_Heceta.Ranges.ContainsKey(item))
                    {
                        itemData = new HecetaFanSpeedMonitor(item,
                            (ushort)m_Heceta.Ranges[item].Minimum,
                            (ushort)m_Heceta.Ranges[item].Maximum,
                            (ushort)m_Heceta.Ranges[item].NormalMin,
                            (ushort)m_Heceta.Ranges[item].NormalMax,
                            (ushort)m_Heceta.Ranges[item].LowDangerWarningThreshold,
                            (ushort)m_Heceta.Ranges[item].HighDangerWarningThreshold);
                    }
                }
                else
                {
                    throw new Exception("Unhandled ItemId: " + item.ToString());
                }
            }
            else if ((m_AcpiThermalDevice != null) && (AcpiThermalInfo._IsDevicePresent(index, AcpiThermalInfo.AcpiThermalDeviceEnumeration.ENUM_ACPI_THERMAL_FAN_DEVICES, 0)))
            {
                if (item >= ItemId.RESERVED_MONITOR_FAN_SPEED_START && item <= ItemId.RESERVED_MONITOR_FAN_SPEED_END)
                {
                    System.Array fanDevices = null;
                    try
                    {
                        m_AcpiThermalDevice.GetFanDeviceData(index, out fanDevices);
                        if ((fanDevices == null) || (fanDevices.Length == 0))
                        {
                            throw new Exception("No ACPI Thermal Fan devices found with ItemId: " + item.ToString());
                        }
                        // Unlike the ACPI voltage and temperature paths, a missing Ranges entry
                        // here returns null instead of throwing.
                        if (m_AcpiThermalInfo.Ranges.ContainsKey(item))
                        {
                            itemData = new AcpiThermalIntegerMonitor(item,
                                (ushort)m_AcpiThermalInfo.Ranges[item].Minimum,
                                (ushort)m_AcpiThermalInfo.Ranges[item].Maximum,
                                (ushort)m_AcpiThermalInfo.Ranges[item].NormalMin,
                                (ushort)m_AcpiThermalInfo.Ranges[item].NormalMax,
                                (ushort)m_AcpiThermalInfo.Ranges[item].LowDangerWarningThreshold,
                                (ushort)m_AcpiThermalInfo.Ranges[item].HighDangerWarningThreshold);
                        }
                    }
                    catch
                    {
                        // The empty-array exception thrown above is also caught here and replaced
                        // by this message.
                        throw new Exception("Unable to retrieve Fan Devices for ItemId: " + item.ToString());
                    }
                }
                else
                {
                    throw new Exception("Unhandled ItemId: " + item.ToString());
                }
            }
        }
    }
}
