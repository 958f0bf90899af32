/*
 * Assigns every setting, derived value and monitored reading one integer id, laid out as
 * consecutive ranges whose bounds are the RESERVED_*_START and *_END members. Settings run 1..194,
 * derived values 195..202 and monitors 203..304. Zero lies outside all three ranges, so comparing
 * an id with these bounds tells which kind it is. Most members take the previous value plus one,
 * and each block's START is defined from the previous block's END, so inserting or removing a
 * member renumbers everything after it. Many names are aliases sharing a value with a neighbour:
 * Enum.ToString and Enum.GetName may return either name for such a value, Enum.GetValues lists the
 * value once per name, and a dictionary keyed by ItemId treats aliases as one key.
 */
using System;



namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// ItemId: this MUST be a unique number across ALL Setting, Derived, & Monitoring items!
    /// </summary>
    public enum ItemId
    {
        #region RESERVED_ITEM_DEPENDENCY_UNKNOWN
        /// <summary>
        /// Zero is below RESERVED_ITEM_START, so it falls in no range; it is also the value an
        /// unassigned ItemId field holds.
        /// </summary>
        RESERVED_ITEM_DEPENDENCY_UNKNOWN = 0,
        #endregion required

        #region RESERVED_ITEM_RANGES_BEGIN
        /// <summary>
        /// Each START and END marker shares its value with a real item rather than taking a number
        /// of its own, so a range test must include both bounds, as in RESERVED_ITEM_START &lt;= id
        /// &lt;= RESERVED_ITEM_END.
        /// </summary>
        RESERVED_ITEM_START = 1,

        #region RESERVED_ITEM_TUNE
        /// <summary>
        /// The tuning block opens the settings range, so RESERVED_ITEM_START,
        /// RESERVED_ITEM_TUNE_START and MAX_NON_TURBO_RATIO all equal 1.
        /// </summary>
        RESERVED_ITEM_TUNE_START = RESERVED_ITEM_START,

        // Bus Clocks
        MAX_NON_TURBO_RATIO = RESERVED_ITEM_TUNE_START,
        /// <summary>
        /// Implicit values continue from the alias above: HOST_CLOCK_FREQUENCY is 2 and
        /// MEMORY_FREQUENCY is 6.
        /// </summary>
        HOST_CLOCK_FREQUENCY,
        REFERENCE_FREQUENCY,
        PCIE_FREQUENCY,
        PCI_FREQUENCY,
        MEMORY_FREQUENCY,

        // Turbo Mode
        TURBO_MODE_ENABLE,
        TURBO_MODE_CURRENT_MAX, // The current limit that will not take APO into account. This is the normal current limit in the BIOS.
        TURBO_MODE_POWER_MAX, // The power limit of Turbo mode. This value is the power limit before APO is taken into account.
        TURBO_MODE_CURRENT_LIMITER,
        /// <summary>
        /// The six per-core ratio ids are consecutive, 11 for one core through 16 for six, so the
        /// id for the n-core ratio is TURBO_MODE_ONE_CORE_MAX_RATIO + (n - 1); n = 4 gives 14.
        /// </summary>
        TURBO_MODE_ONE_CORE_MAX_RATIO,
        TURBO_MODE_TWO_CORE_MAX_RATIO,
        TURBO_MODE_THREE_CORE_MAX_RATIO,
        TURBO_MODE_FOUR_CORE_MAX_RATIO,
        TURBO_MODE_FIVE_CORE_MAX_RATIO,
        TURBO_MODE_SIX_CORE_MAX_RATIO,

        // PLL Switch
        PLL_SWITCH,

        // Intel Speed Step Enable
        EIST_ENABLE,

        // Ratios
        MEMORY_MULTIPLIER,
        QPI_MULTIPLIER,
        UNCORE_MULTIPLIER,

        // Memory Timing
        TCL,
        /// <summary>
        /// The memory timing ids run 22 (TCL) through 34 (TRC) with no gaps.
        /// </summary>
        TRCD,
        TRP,
        TRAS,
        MEM_COMMANDS_PER_CLOCK,
        TWR,
        STATIC_TRD,
        TRFC,
        TRRD,
        TWTR,
        TRTP,
        TFAW,
        TRC,

        // Clocks, power, turbo and platform settings named by the BIOS and device layers
        CPU_FREQUENCY,
        UNCORE_FREQUENCY,
        ItemId_CPU_ClockFrequencyMax0,
        ItemId_CPU_Power,
        ItemId_CPU_PowerLimitTime,
        ItemId_CPU_PowerLimitBoost,
        ItemId_CPU_PowerLimitBoostTime,
        ItemId_CPU_Tau,
        ItemId_CPU_TauBoost,
        ItemId_Core_DynamicL1,
        ItemId_CPU_LP,
        ItemId_Memory_ImrTemperature,
        ItemId_PCIe_VC1,
        ItemId_Memory_GraphicsRefreshRate,
        ItemId_Memory_ExtendedRefreshRange,
        ItemId_Memory_ImrOperatingMode,
        ItemId_CPU_Hitme,
        ItemId_Memory_AllocationPolicy,
        ItemId_Memory_AllocationSize,
        ItemId_Memory_AllocationGranularity,
        ItemId_Memory_AllocationMode,
        ItemId_CPU_LocalityDisable,
        ItemId_CPU_TurboRatioLimitSelect,
        ItemId_CPU_PStateDomains,
        ItemId_CPU_HyperThreading,
        LLC_DEMOTION_SPECIAL,
        LLC_DEMOTION,
        WINDOW_SIZE,
        /// <summary>
        /// MON_ACTIVE_STATE and the two members after it take 63..65, inside the settings range, so
        /// a range check counts them as settings, not monitors.
        /// </summary>
        MON_ACTIVE_STATE,
        MON_ACTIVE_PERF_STATE,
        MON_ACTIVE_PERF_STATUS,
        CORE_COUNT,
        /// <summary>
        /// RATIO_LIMIT_2C (68) is followed directly by RATIO_LIMIT_5C (69), so these ids cannot be
        /// reached from a core count by adding an offset.
        /// </summary>
        RATIO_LIMIT_1C,
        RATIO_LIMIT_2C,
        RATIO_LIMIT_5C,
        RATIO_LIMIT_6C,
        RATIO_LIMIT_7C,
        RATIO_LIMIT_8C,
        CUSTOMER_POWER_LIMIT_3,
        CUSTOMER_POWER_LIMIT_4,
        CUSTOMER_POWER_LIMIT_5,
        VOLTAGE_GUARD_BAND_5CONTROL,
        VOLTAGE_GUARD_BAND_11CONTROL,
        VOLTAGE_GUARD_BAND_12CONTROL,
        VR_TDC_CURRENT_LIMIT_1_POWER_CONTROL,
        VR_TDC_CURRENT_LIMIT_2_POWER_CONTROL,
        VR_TDC_CURRENT_MAX_POWER_CONTROL,
        CONSTANT_CURRENT_POWER_CONTROL,
        VR_PEAK_POWER_CONTROL,
        OOB_CTL_MEMHOT_THROTTLING,
        /// <summary>
        /// LOCK_TEMP is 85, the last value before the voltage block. A member added anywhere above
        /// here moves RESERVED_ITEM_VOLTAGE_START and every later id up by one, and the numbers
        /// written in the block comments below would no longer match.
        /// </summary>
        LOCK_TEMP,

        // Voltage
        RESERVED_ITEM_VOLTAGE_START,
        /// <summary>
        /// CPU_VOLTAGE aliases the implicitly numbered RESERVED_ITEM_VOLTAGE_START; both are 86,
        /// and the voltage ids run 86..100.
        /// </summary>
        CPU_VOLTAGE = RESERVED_ITEM_VOLTAGE_START,
        FSB_VOLTAGE,
        MEMORY_VOLTAGE,
        MCH_VOLTAGE,
        ICH_VOLTAGE,
        IOH_VOLTAGE,
        UNCORE_VOLTAGE,
        QPI_VOLTAGE,
        PCH_VOLTAGE,
        ItemId_CPU_VccCstate,
        ItemId_CPU_VccCstateOn,
        ItemId_CPU_VccCstatePll,
        ItemId_CPU_VccCstatePllNoPmBus,
        // Core 0 voltages, contiguous from PntCore0Voltage to PntCore0NehAndQPIVoltage
        PntCore0Voltage,
        PntCore0NehAndQPIVoltage,
        /// <summary>
        /// The END marker names the same value as the core 0 item, 100, so a voltage test is 86
        /// &lt;= id &lt;= 100, inclusive at both ends.
        /// </summary>
        RESERVED_ITEM_VOLTAGE_END = PntCore0NehAndQPIVoltage,
        
        // Settings Thermal Mode Setting
        THERMAL_MODE,
      
        /// <summary>
        /// THERMAL_MODE takes 101, one past the alias above, and the tuning END aliases it; the fan
        /// block therefore starts at 101 + 1 = 102.
        /// </summary>
        RESERVED_ITEM_TUNE_END = THERMAL_MODE, // THIS SHOULD BE THE LAST SETTING ITEM!

        #endregion RESERVED_ITEM_TUNE

        #region RESERVED_ITEM_FANCONTROLLER
        /// <summary>
        /// Each fan block has eight ids, one per controller 00 to 07: manual 102..109, min 110..117,
        /// max 118..125, off mode 126..133, RMM maximum temperature 134..141. The controller index is (id - block START).
        /// </summary>
        RESERVED_ITEM_FANCONTROLLER_START = RESERVED_ITEM_TUNE_END + 1,
        
        // Manual Setting
        RESERVED_ITEM_FANCONTROLLER_MANUAL_START = RESERVED_ITEM_FANCONTROLLER_START,
        /// <summary>
        /// Each fan block starts at the previous block's END + 1 rather than at a fixed number. The
        /// per-block offset rule holds only while every block keeps exactly eight members in
        /// controller order.
        /// </summary>
        FANCONTROLLER_00_DC_MANUAL = RESERVED_ITEM_FANCONTROLLER_MANUAL_START,
        FANCONTROLLER_01_DC_MANUAL,
        FANCONTROLLER_02_DC_MANUAL,
        FANCONTROLLER_03_DC_MANUAL,
        FANCONTROLLER_04_DC_MANUAL,
        FANCONTROLLER_05_DC_MANUAL,
        FANCONTROLLER_06_DC_MANUAL,
        FANCONTROLLER_07_DC_MANUAL,
       
        RESERVED_ITEM_FANCONTROLLER_MANUAL_END = FANCONTROLLER_07_DC_MANUAL,
        
        // Minimum Setting
        RESERVED_ITEM_FANCONTROLLER_DC_MIN_START = RESERVED_ITEM_FANCONTROLLER_MANUAL_END + 1, 
        FANCONTROLLER_00_DC_MIN = RESERVED_ITEM_FANCONTROLLER_DC_MIN_START,
        FANCONTROLLER_01_DC_MIN,
        FANCONTROLLER_02_DC_MIN,
        FANCONTROLLER_03_DC_MIN,
        FANCONTROLLER_04_DC_MIN,
        FANCONTROLLER_05_DC_MIN,
        FANCONTROLLER_06_DC_MIN,
        FANCONTROLLER_07_DC_MIN,       
        
        RESERVED_ITEM_FANCONTROLLER_DC_MIN_END = FANCONTROLLER_07_DC_MIN,
       
        // Maximum Setting
        RESERVED_ITEM_FANCONTROLLER_DC_MAX_START = RESERVED_ITEM_FANCONTROLLER_DC_MIN_END + 1, 
        /// <summary>
        /// Example: FANCONTROLLER_03_DC_MAX is 118 + 3 = 121, and the controller index is 121 - 118
        /// = 3.
        /// </summary>
        FANCONTROLLER_00_DC_MAX = RESERVED_ITEM_FANCONTROLLER_DC_MAX_START,
        FANCONTROLLER_01_DC_MAX,
        FANCONTROLLER_02_DC_MAX,
        FANCONTROLLER_03_DC_MAX,
        FANCONTROLLER_04_DC_MAX,
        FANCONTROLLER_05_DC_MAX,
        FANCONTROLLER_06_DC_MAX,
        FANCONTROLLER_07_DC_MAX,

        RESERVED_ITEM_FANCONTROLLER_DC_MAX_END = FANCONTROLLER_07_DC_MAX,

        // Off Mode
        RESERVED_ITEM_FANCONTROLLER_OFFMODE_START = RESERVED_ITEM_FANCONTROLLER_DC_MAX_END + 1,
        FANCONTROLLER_00_OFFMODE = RESERVED_ITEM_FANCONTROLLER_OFFMODE_START,
        FANCONTROLLER_01_OFFMODE,
        FANCONTROLLER_02_OFFMODE,
        FANCONTROLLER_03_OFFMODE,
        FANCONTROLLER_04_OFFMODE,
        FANCONTROLLER_05_OFFMODE,
        FANCONTROLLER_06_OFFMODE,
        FANCONTROLLER_07_OFFMODE,

        RESERVED_ITEM_FANCONTROLLER_OFFMODE_END = FANCONTROLLER_07_OFFMODE,

        // RMM maximum temperature, one per controller 1 to 8
        RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_START = RESERVED_ITEM_FANCONTROLLER_OFFMODE_END + 1,
        /// <summary>
        /// The RMM names count from 1 while the offset counts from 0:
        /// ItemId_Thermal_RmmMaxiumumTemperature3 is 134 + 2 = 136, which is controller index 2.
        /// </summary>
        ItemId_Thermal_RmmMaxiumumTemperature1 = RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_START,
        ItemId_Thermal_RmmMaxiumumTemperature2,
        ItemId_Thermal_RmmMaxiumumTemperature3,
        ItemId_Thermal_RmmMaxiumumTemperature4,
        ItemId_Thermal_RmmMaxiumumTemperature5,
        ItemId_Thermal_RmmMaxiumumTemperature6,
        ItemId_Thermal_RmmMaxiumumTemperature7,
        ItemId_Thermal_RmmMaxiumumTemperature8,

        RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_END = ItemId_Thermal_RmmMaxiumumTemperature8,

        /// <summary>
        /// The fan range closes at 141 by aliasing the last RMM id, so the temperature block begins
        /// at 142.
        /// </summary>
        RESERVED_ITEM_FANCONTROLLER_END = RESERVED_ITEM_FANCONTROLLER_RMM_MAX_TEMP_END, // THIS SHOULD BE THE LAST FANCONTROLLER ITEM!

        #endregion RESERVED_ITEM_FANCONTROLLER

        #region RESERVED_ITEM_TEMP
        /// <summary>
        /// Each temperature policy block lists the same 17 sensors in the same order (ALLON 142..158,
        /// HCTA min 159..175, HCTA range 176..192), so a sensor's offset from its block START is the
        /// same in every block.
        /// </summary>
        RESERVED_ITEM_TEMP_START = RESERVED_ITEM_FANCONTROLLER_END + 1,
        
        // ALL-ON Policy
        RESERVED_ITEM_TEMP_ALLON_START = RESERVED_ITEM_TEMP_START,
        /// <summary>
        /// The 17 sensors in each block follow TempUsagesSensors values 0 to 16 (Temp_UNKNOWN_OTHER
        /// through Temp_GPU) in the same order, so id = block START + sensor value. For example,
        /// TEMP_CPU_CORE_ALLON is 142 + 1 = 143.
        /// </summary>
        TEMP_UNKNOWN_OTHER_ALLON = RESERVED_ITEM_TEMP_ALLON_START,
        TEMP_CPU_CORE_ALLON,
        TEMP_CPU_DIE_ALLON,
        TEMP_ICH_ALLON,
        TEMP_MCH_ALLON,
        TEMP_VR_ALLON,
        TEMP_MEM_ALLON,
        TEMP_MOBO_AMBIENT_ALLON,
        TEMP_SYS_AMBIENT_ALLON,
        TEMP_CPU_INLET_ALLON,
        TEMP_SYS_INLET_ALLON,
        TEMP_SYS_OUTLET_ALLON,
        TEMP_PSU_ALLON,
        TEMP_PSU_INLET_ALLON,
        TEMP_PSU_OUTLET_ALLON,
        TEMP_HDD_ALLON,
        TEMP_GPU_ALLON,

        RESERVED_ITEM_TEMP_ALLON_END = TEMP_GPU_ALLON,

        // HCTA Policy
        RESERVED_ITEM_TEMP_HCTA_START = RESERVED_ITEM_TEMP_ALLON_END + 1,

        // HCTA Min
        RESERVED_ITEM_TEMP_HCTA_MIN_START = RESERVED_ITEM_TEMP_HCTA_START,
        /// <summary>
        /// Temp_VR is 5, so TEMP_VR_HCTA_MIN is 159 + 5 = 164 and the matching range id
        /// TEMP_VR_HCTA_RANGE is 176 + 5 = 181.
        /// </summary>
        TEMP_UNKNOWN_OTHER_HCTA_MIN = RESERVED_ITEM_TEMP_HCTA_MIN_START,
        TEMP_CPU_CORE_HCTA_MIN,
        TEMP_CPU_DIE_HCTA_MIN,
        TEMP_ICH_HCTA_MIN,
        TEMP_MCH_HCTA_MIN,
        TEMP_VR_HCTA_MIN,
        TEMP_MEM_HCTA_MIN,
        TEMP_MOBO_AMBIENT_HCTA_MIN,
        TEMP_SYS_AMBIENT_HCTA_MIN,
        TEMP_CPU_INLET_HCTA_MIN,
        TEMP_SYS_INLET_HCTA_MIN,
        TEMP_SYS_OUTLET_HCTA_MIN,
        TEMP_PSU_HCTA_MIN,
        TEMP_PSU_INLET_HCTA_MIN,
        TEMP_PSU_OUTLET_HCTA_MIN,
        TEMP_HDD_HCTA_MIN,
        TEMP_GPU_HCTA_MIN,

        RESERVED_ITEM_TEMP_HCTA_MIN_END = TEMP_GPU_HCTA_MIN,

        // HCTA Range
        RESERVED_ITEM_TEMP_HCTA_RANGE_START = RESERVED_ITEM_TEMP_HCTA_MIN_END + 1, 
        TEMP_UNKNOWN_OTHER_HCTA_RANGE = RESERVED_ITEM_TEMP_HCTA_RANGE_START,
        TEMP_CPU_CORE_HCTA_RANGE,
        TEMP_CPU_DIE_HCTA_RANGE,
        TEMP_ICH_HCTA_RANGE,
        TEMP_MCH_HCTA_RANGE,
        TEMP_VR_HCTA_RANGE,
        TEMP_MEM_HCTA_RANGE,
        TEMP_MOBO_AMBIENT_HCTA_RANGE,
        TEMP_SYS_AMBIENT_HCTA_RANGE,
        TEMP_CPU_INLET_HCTA_RANGE,
        TEMP_SYS_INLET_HCTA_RANGE,
        TEMP_SYS_OUTLET_HCTA_RANGE,
        TEMP_PSU_HCTA_RANGE,
        TEMP_PSU_INLET_HCTA_RANGE,
        TEMP_PSU_OUTLET_HCTA_RANGE,
        TEMP_HDD_HCTA_RANGE,
        TEMP_GPU_HCTA_RANGE,

        RESERVED_ITEM_TEMP_HCTA_RANGE_END = TEMP_GPU_HCTA_RANGE,

        RESERVED_ITEM_TEMP_HCTA_END = RESERVED_ITEM_TEMP_HCTA_RANGE_END, // THIS SHOULD BE THE LAST HCTA ITEM!

        /// <summary>
        /// The HCTA END and TEMP END markers are both further aliases of 192, the last HCTA range
        /// item; no member lies between them.
        /// </summary>
        RESERVED_ITEM_TEMP_END = RESERVED_ITEM_TEMP_HCTA_END, // THIS SHOULD BE THE LAST TEMP ITEM!

        #endregion RESERVED_ITEM_TEMP

        // Heceta zone settings that act on all zones at once; kept out of the per-sensor blocks
        // above so the sensor offsets stay the same in every block.
        HF02ZoneRangeAboveMinimumTemperatureAll,
        /// <summary>
        /// These two ids take 193 and 194, continuing from RESERVED_ITEM_TEMP_END. They are
        /// therefore settings, but fall outside the temperature range 142..192.
        /// </summary>
        HF02FineTuneTemp1,

        /// <summary>
        /// RESERVED_ITEM_END (194) closes the settings range that began at RESERVED_ITEM_START, and
        /// the derived range starts one past it.
        /// </summary>
        RESERVED_ITEM_END = HF02FineTuneTemp1, // *************** THIS SHOULD BE THE LAST RESERVED ITEM UNDER SETTINGS! ********************
        #endregion RESERVED_ITEM_RANGES_END

        #region RESERVED_DERIVED_LIST
        RESERVED_DERIVED_START = RESERVED_ITEM_END + 1,

        /// <summary>
        /// Derived ids run 195..202.
        /// </summary>
        CPU_SPEED_MONITOR = RESERVED_DERIVED_START,
        SYSTEM_BUS_SPEED_MONITOR,
        NON_TURBO_SPEED_MONITOR,
        MAX_TURBO_SPEED_MONITOR,
        MEMORY_FREQUENCY_MONITOR,
        QPI_FREQUENCY_MONITOR,
        PCI_FREQUENCY_MONITOR,
        /// <summary>
        /// The eight derived ids follow one another with no gaps: UNCORE_SPEED_MONITOR is 195 + 7 =
        /// 202.
        /// </summary>
        UNCORE_SPEED_MONITOR,

        RESERVED_DERIVED_END = UNCORE_SPEED_MONITOR, // THIS SHOULD BE THE LAST DERIVED ITEM!

        #endregion RESERVED_DERIVED_LIST

        #region RESERVED_MONITOR_LIST
        RESERVED_MONITOR_START = RESERVED_DERIVED_END + 1,

        #region RESERVED_MONITOR_FAN_SPEED
        /// <summary>
        /// Monitor ids start at 203. Fan monitors run 203..216, temperature monitors 217..281,
        /// voltage monitors 282..301 and MCH monitors 302..304.
        /// </summary>
        RESERVED_MONITOR_FAN_SPEED_START = RESERVED_MONITOR_START,
        /// <summary>
        /// The 14 fan monitors follow MeterTypes Fan_UNKNOWN_OTHER (51) through Fan_AUX (64) in the
        /// same order, so a fan meter value m gives id 203 + (m - 51). Fan_GPU (63) gives 215,
        /// which is GPU_FAN_SPEED_MONITOR.
        /// </summary>
        UNKNOWN_OTHER_FAN_SPEED_MONITOR = RESERVED_MONITOR_FAN_SPEED_START,
        CPU_FAN_SPEED_MONITOR,
        CPU_AND_SYSTEM_FAN_SPEED_MONITOR,
        MCH_FAN_SPEED_MONITOR,
        VR_FAN_SPEED_MONITOR,
        CHASSIS_COOLING_FAN_SPEED_MONITOR,
        CHASSIS_INLET_FAN_SPEED_MONITOR,
        CHASSIS_OUTLET_FAN_SPEED_MONITOR,
        PSU_FAN_SPEED_MONITOR,
        PSU_INLET_FAN_SPEED_MONITOR,
        PSU_OUTLET_FAN_SPEED_MONITOR,
        HARD_DRIVE_SPEED_MONITOR,
        GPU_FAN_SPEED_MONITOR,
        AUX_FAN_SPEED_MONITOR,
        RESERVED_MONITOR_FAN_SPEED_END = AUX_FAN_SPEED_MONITOR,
        #endregion RESERVED_MONITOR_FAN_SPEED

        #region RESERVED_MONITOR_TEMPERATURE
        RESERVED_MONITOR_TEMPERATURE_START = RESERVED_MONITOR_FAN_SPEED_END + 1,
        /// <summary>
        /// The first 35 temperature monitors follow TempUsagesSensors 0 to 0x22 in order, so id =
        /// 217 + sensor value. Temp_PCH (0x14 = 20) gives 237, which is PCH_TEMPERATURE_MONITOR.
        /// </summary>
        UNKNOWN_OTHER_TEMPERATURE_MONITOR = RESERVED_MONITOR_TEMPERATURE_START,
        CPU_CORE_TEMPERATURE_MONITOR,
        CPU_DIE_TEMPERATURE_MONITOR,
        ICH_TEMPERATURE_MONITOR,
        MCH_TEMPERATURE_MONITOR,
        VR_TEMPERATURE_MONITOR,
        MEM_TEMPERATURE_MONITOR,
        MOBO_AMBIENT_TEMPERATURE_MONITOR,
        SYS_AMBIENT_TEMPERATURE_MONITOR,
        CPU_INLET_TEMPERATURE_MONITOR,
        SYS_INLET_TEMPERATURE_MONITOR,
        SYS_OUTLET_TEMPERATURE_MONITOR,
        PSU_TEMPERATURE_MONITOR,
        PSU_INLET_TEMPERATURE_MONITOR,
        PSU_OUTLET_TEMPERATURE_MONITOR,
        HDD_TEMPERATURE_MONITOR,
        GPU_TEMPERATURE_MONITOR,
        SKIN_TEMPERATURE_MONITOR,
        OPTICAL_DISKDRIVE_TEMPERATURE_MONITOR,
        PCMCIA_SLOT_TEMPERATURE_MONITOR,
        PCH_TEMPERATURE_MONITOR,
        BATTERY_TEMPERATURE_MONITOR,
        CPU_CORE2_TEMPERATURE_MONITOR,
        CPU_CORE3_TEMPERATURE_MONITOR,
        CPU_CORE4_TEMPERATURE_MONITOR,
        MEM2_TEMPERATURE_MONITOR,
        MEM3_TEMPERATURE_MONITOR,
        MEM4_TEMPERATURE_MONITOR,
        MEM5_TEMPERATURE_MONITOR,
        MEM6_TEMPERATURE_MONITOR,
        MEM7_TEMPERATURE_MONITOR,
        MEM8_TEMPERATURE_MONITOR,
        SYS_AMBIENT2_TEMPERATURE_MONITOR,
        SYS_AMBIENT3_TEMPERATURE_MONITOR,
        SYS_AMBIENT4_TEMPERATURE_MONITOR,
        // Monitors past the 35 sensor usages; nothing computes them by offset.
        OS_MCH_INLET_TEMP,
        OS_MCH_EXIT_TEMP,
        ItemId_Thermal_SpecialPurposeAmbAirTemp,
        ItemId_Thermal_SpecialPurposeExhaustTemp,
        ItemId_Thermal_SpecialPurposeTriggerTemp,
        TEMPERATURE_REMOTE_TEMPERATURE_MONITOR1,
        TEMPERATURE_REMOTE_TEMPERATURE_MONITOR2,
        TEMPERATURE_CHIPSET_DIE,
        TEMPERATURE_CHIPSET_ON_BOARD,
        TEMPERATURE_CHIPSET_AMBIENT,
        TEMPERATURE_CHIPSET_JUNCTION,
        TEMPERATURE_CHIPSET_AIN2_THERMISTOR,
        TEMPERATURE_CHIPSET_ON_BOARD_SENSOR,
        TEMPERATURE_CHIPSET_VR,
        ACPI_ThermalTemperature_DIMM_PCH,
        ACPI_ThermalTemperature_DIMM_1,
        ACPI_ThermalTemperature_DIMM_2,
        ACPI_ThermalTemperature_DIMM_3,
        ACPI_ThermalTemperature_PWRCLK_DIMMA_EGRS_CHN1,
        ACPI_ThermalTemperature_PWRCLK_DIMMB_EGRS_CHN1,
        ACPI_ThermalTemperature_PWRCLK_DIMMC_EGRS_CHN2,
        ACPI_ThermalTemperature_PWRCLK_DIMMD_EGRS_CHN2,
        ACPI_ThermalTemperature_VR_CPU_SA,
        ACPI_ThermalTemperature_VR_CPU_PKG,
        ACPI_ThermalTemperature_VR_CPU_CORE1,
        ACPI_ThermalTemperature_VR_CPU_CORE2,
        ACPI_ThermalTemperature_CPU_PKG_MAX,
        ACPI_ThermalTemperature_CPU_PARTS_MAX,
        ACPI_ThermalTemperature_PCH_MAX,
        ACPI_ThermalTemperature_IE_MIN,
        /// <summary>
        /// The temperature monitor range ends at 281 with the last ACPI id, and the voltage
        /// monitors begin at 282.
        /// </summary>
        RESERVED_MONITOR_TEMPERATURE_END = ACPI_ThermalTemperature_IE_MIN,
        #endregion RESERVED_MONITOR_TEMPERATURE

        #region RESERVED_MONITOR_VOLTAGE
        RESERVED_MONITOR_VOLT_START = RESERVED_MONITOR_TEMPERATURE_END + 1,
        /// <summary>
        /// The first 16 voltage monitors follow VoltageUsages 0 to 15 (Voltage_UNKNOWN_OTHER
        /// through Voltage_3P3_STANDBY) in order, giving id = 282 + value. The last four, 298..301,
        /// list memory before uncore and do not line up with VoltageUsages 21..24 by offset.
        /// </summary>
        UNKNOWN_OTHER_VOLT_RAIL_MONITOR = RESERVED_MONITOR_VOLT_START,
        POS_12_VOLT_RAIL_MONITOR,
        NEG_12_VOLT_RAIL_MONITOR,
        POS_5_VOLT_RAIL_MONITOR,
        POS_5_VOLT_BACKUP_RAIL_MONITOR,
        NEG_5_VOLT_RAIL_MONITOR,
        POS_3_3_VOLT_RAIL_MONITOR,
        POS_2_5_VOLT_RAIL_MONITOR,
        POS_1_5_VOLT_RAIL_MONITOR,
        PROC1_VOLTAGE_MONITOR,
        PROC2_VOLTAGE_MONITOR,
        PROC3_VOLTAGE_MONITOR,
        PROC4_VOLTAGE_MONITOR,
        PSU_INPUT_VOLTAGE_MONITOR,
        MCH_VOLTAGE_MONITOR,
        STANDBY3_3_VOLTAGE_MONITOR,
        MEMORY_VOLTAGE_MONITOR,
        UNCORE_VOLTAGE_MONITOR,
        IOH_VOLTAGE_MONITOR,
        PCH_VOLTAGE_MONITOR,
        RESERVED_MONITOR_VOLT_END = PCH_VOLTAGE_MONITOR,
        #endregion RESERVED_MONITOR_VOLTAGE

        #region RESERVED_MONITOR_MCH
        RESERVED_MONITOR_MCH_START = RESERVED_MONITOR_VOLT_END + 1,
        /// <summary>
        /// The MCH monitors take 302..304. RESERVED_MONITOR_END aliases the last of them, so 304 is
        /// the highest value in the enum.
        /// </summary>
        MCHMonitoring = RESERVED_MONITOR_MCH_START,
        MCHReadBandwidth,
        MCHWriteBandwidth,
        RESERVED_MONITOR_MCH_END = MCHWriteBandwidth,
        #endregion RESERVED_MONITOR_MCH

        RESERVED_MONITOR_END = RESERVED_MONITOR_MCH_END, // THIS SHOULD BE THE LAST MONITOR ITEM!

        #endregion RESERVED_MONITOR_LIST

    }
}
