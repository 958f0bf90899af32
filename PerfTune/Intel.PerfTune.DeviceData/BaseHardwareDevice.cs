/*
 * Declares the shared contracts for hardware items and settings, along with related enums. An item
 * turns a hardware response into lists of command messages for initialization and reading; a
 * setting adds apply and commit messages. The enums name clock sources, BIOS value units and BIOS
 * setting ids, and IRange gives a common float view of a monitor's bounds and thresholds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Intel.GenericParameters;
using Intel.GenericParameters.ReadOnly;
using Intel.GenericParameters.Input;

using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.CommonDefs;
using Intel.Utilities;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// Three ways to load an item's I/O data: an index/data port pair, a single data port, or a
    /// memory-mapped base address.
    /// </summary>
    public interface IIoItemData
    {
        void LoadLegacyPortIndexIoData(uint dataPort, uint indexPort);
        void LoadLegacyPortIoData(uint dataPort);
        void LoadMemoryMappedIoData(uint baseAddress);
    }

    /// <summary>
    /// An item converts raw hardware data into a comparable value. It also builds the message lists
    /// needed to initialize and read it from a response object and an exception context.
    /// </summary>
    public interface IItemData : IInitializedSetting, IParameterInput, IParameterReader, ICloneable
    {
        ItemId IdOfItem { get; }
        IComparable GetValueFromData(object hardwareData);

        List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext);
        List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext);
    }

    /// <summary>
    /// Adds the messages for applying a new value and for committing it.
    /// </summary>
    public interface ISettingItemData : IItemData, IInitializedSetting, IParameterInput, IParameterReader, ICloneable
    {
        List<IHardwareCommandMessage> GetApplyMessage(object appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext);
        // to get the commit message for this parameter/setting
        List<IHardwareCommandMessage> GetCommitMessage(object commitSetting, HardwareCommandResponse hwResponse, object exceptionContext);
    }

    /// <summary>
    /// The new member hides the non-generic GetValueFromData, which returns IComparable, so calls
    /// through IItemData&lt;T&gt; get a T. Implementers must provide both members.
    /// </summary>
    public interface IItemData<T> : IInitializedSetting<T>, IParameterInput<T>, IParameterReader<T>, IItemData
    {
        // Explicit shadowing
        new T GetValueFromData(object hardwareData);
    }

    /// <summary>
    /// HOST and ClockImplementationType_BCLK1 are both 0, and PCI_EXPRESS and
    /// ClockImplementationType_PCIE are both 1. ClockImplementationType_BCLK2 is 3, one past PCI
    /// (2).
    /// </summary>
    public enum ClockImplementationType : byte
    {
        HOST,
        PCI_EXPRESS,
        PCI,
        ClockImplementationType_BCLK1 = HOST,
        ClockImplementationType_PCIE = PCI_EXPRESS,
        ClockImplementationType_BCLK2 = 3
    }

    /// <summary>
    /// Values run 0 (NONE) to 8 (WATTS) in declaration order.
    /// </summary>
    public enum BiosDataType : byte
    {
        DATA_TYPE_NONE,
        DATA_TYPE_MHZ,
        DATA_TYPE_GHZ,
        DATA_TYPE_VOLTS,
        DATA_TYPE_CLOCKS,
        DATA_TYPE_ENABLE,
        DATA_TYPE_DISABLE,
        DATA_TYPE_AMPS,
        DATA_TYPE_WATTS
    }

    public enum BiosImplementationType : byte
    {
        MAX_NON_TURBO_RATIO,
        HOST_CLOCK_FREQUENCY,
        CPU_VOLTAGE,
        FSB_VOLTAGE,
        MCH_VOLTAGE,
        MEMORY_VOLTAGE,
        MEMORY_FREQUENCY,
        CAS_LATENCY,
        TRCD_LATENCY,
        TRP_LATENCY,
        TRAS_LATENCY,
        TWR_LATENCY,
        TRD_LATENCY,
        PCI_EXPRESS_FREQUENCY,
        PCI_FREQUENCY,
        REFERENCE_FREQUENCY,
        ICH_VOLTAGE,
        IOH_VOLTAGE,
        QPI_VOLTAGE,
        MEMORY_MULTIPLIER,
        QPI_MULTIPLIER,
        TRFC_LATENCY,
        TRRD_LATENCY,
        TWTR_LATENCY,
        COMMAND_RATE,
        TRTP_LATENCY,
        TURBO_MODE_ENABLE,
        TURBO_MODE_CURRENT_MAX,
        TURBO_MODE_POWER_MAX,
        TURBO_MODE_ONE_CORE_MAX_RATIO,
        TURBO_MODE_TWO_CORE_MAX_RATIO,
        TURBO_MODE_THREE_CORE_MAX_RATIO,
        TURBO_MODE_FOUR_CORE_MAX_RATIO,
        PLL_SWITCH,
        DYNAMIC_CPU_VOLTAGE_OFFSET,
        CPU_VR_CURRENT_LIMIT_OVERRIDE,
        UNCORE_MULTIPLIER,
        UNCORE_VOLTAGE,
        PCH_VOLTAGE,
        TRC_LATENCY,
        TFAW_LATENCY,
        EIST_ENABLE,
        TURBO_MODE_FIVE_CORE_MAX_RATIO,
        TURBO_MODE_SIX_CORE_MAX_RATIO,
        // the firmware's names for the settings above
        BiosImplementationType_VCC = CPU_VOLTAGE,
        /// <summary>
        /// Aliases reuse values; for example, this one equals MEMORY_VOLTAGE (5). A switch
        /// therefore cannot have case labels for both an alias and its original.
        /// </summary>
        BiosImplementationType_VDDQ_TX_IO = MEMORY_VOLTAGE,
        BiosImplementationType_VCCQPI = QPI_VOLTAGE,
        BiosImplementationType_BusSpeed = HOST_CLOCK_FREQUENCY,
        BiosImplementationType_MaxTurboFrequency1 = TURBO_MODE_ONE_CORE_MAX_RATIO,
        BiosImplementationType_MaxTurboFrequency2 = TURBO_MODE_TWO_CORE_MAX_RATIO,
        BiosImplementationType_MaxTurboFrequency3 = TURBO_MODE_THREE_CORE_MAX_RATIO,
        BiosImplementationType_MaxTurboFrequency4 = TURBO_MODE_FOUR_CORE_MAX_RATIO,
        BiosImplementationType_MaxTurboFrequency5 = TURBO_MODE_FIVE_CORE_MAX_RATIO,
        BiosImplementationType_MaxTurboFrequency6 = TURBO_MODE_SIX_CORE_MAX_RATIO,
        BiosImplementationType_TDP = TURBO_MODE_POWER_MAX,
        BiosImplementationType_Turbo = TURBO_MODE_ENABLE,
        // settings of later boards
        BiosImplementationType_VCCDDR = 44,
        /// <summary>
        /// VCCDDR is 44, one past TURBO_MODE_SIX_CORE_MAX_RATIO (43), so the ids stay gap-free:
        /// VCCIO is 45 and HyperThreading is 74. The byte backing allows values up to 255.
        /// </summary>
        BiosImplementationType_VCCIO,
        BiosImplementationType_PciClockRatio,
        BiosImplementationType_BusSpeedClk2,
        BiosImplementationType_MaxTurboFrequency,
        BiosImplementationType_PowerLimit1,
        BiosImplementationType_PowerLimit2,
        BiosImplementationType_PowerLimitTime1,
        BiosImplementationType_PowerLimit2Time,
        BiosImplementationType_Tau,
        BiosImplementationType_Tau2,
        BiosImplementationType_CstateVoltageMinimum,
        BiosImplementationType_CstateVoltageMaximum,
        BiosImplementationType_CstateVoltagePll,
        BiosImplementationType_CstateVoltagePllNoPmbus,
        BiosImplementationType_CoreDynamicL1,
        BiosImplementationType_LPEnable,
        BiosImplementationType_ImrTempEnable,
        BiosImplementationType_PcieVC1Enable,
        BiosImplementationType_MemoryGTRefreshRate,
        BiosImplementationType_MemoryExtRefreshRange,
        BiosImplementationType_ImrOperatingMode,
        BiosImplementationType_HitMe,
        BiosImplementationType_MemoryAllocPolicy,
        BiosImplementationType_MemoryAllocSize,
        BiosImplementationType_MemoryAllocGranularity,
        BiosImplementationType_MemoryAllocMode,
        BiosImplementationType_SncEnable,
        BiosImplementationType_TurboRatioLimiYSelect,
        BiosImplementationType_PstateDomains,
        BiosImplementationType_HyperThreading
    }

    /// <summary>
    /// The bounds are exposed as float, so ushort fan ranges and float temperature or voltage
    /// ranges can share this interface. Callers cast to the matching type.
    /// </summary>
    public interface IRange
    {
        /// <summary>
        /// Full bounds of the monitored value. A fan range declared as ushort is widened to float
        /// here.
        /// </summary>
        float Minimum { get; }
        float Maximum { get; }

        /// <summary>
        /// For temperature ranges that pass TemperatureRangeDataIsValid, this band lies within
        /// Minimum to Maximum.
        /// </summary>
        float NormalMin { get; }
        float NormalMax { get; }

        float LowDangerWarningThreshold { get; }
        float HighDangerWarningThreshold { get; }
    }
}
