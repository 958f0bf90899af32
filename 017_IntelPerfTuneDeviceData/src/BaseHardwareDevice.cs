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
    /// Loads register data from legacy index/data port pairs, from a single legacy port, or from a
    /// memory-mapped base address.
    /// </summary>
    public interface IIoItemData
    {
        void LoadLegacyPortIndexIoData(uint dataPort, uint indexPort);
        void LoadLegacyPortIoData(uint dataPort);
        void LoadMemoryMappedIoData(uint baseAddress);
    }

    /// <summary>
    /// A hardware item that can be identified, read and initialised through command messages. The
    /// exceptionContext argument is passed along with each message request.
    /// </summary>
    public interface IItemData : IInitializedSetting, IParameterInput, IParameterReader, ICloneable
    {
        ItemId IdOfItem { get; }
        IComparable GetValueFromData(object hardwareData);

        List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext);
        List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext);
    }

    /// <summary>
    /// Adds apply and commit messages for items that can be changed, on top of reading them.
    /// </summary>
    public interface ISettingItemData : IItemData, IInitializedSetting, IParameterInput, IParameterReader, ICloneable
    {
        List<IHardwareCommandMessage> GetApplyMessage(object appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext);
        // to get the commit message for this parameter/setting
        List<IHardwareCommandMessage> GetCommitMessage(object commitSetting, HardwareCommandResponse hwResponse, object exceptionContext);
    }

    /// <summary>
    /// The "new" member hides the non-generic GetValueFromData. Calls through IItemData get the
    /// IComparable version, so implementers must supply both and keep them consistent.
    /// </summary>
    public interface IItemData<T> : IInitializedSetting<T>, IParameterInput<T>, IParameterReader<T>, IItemData
    {
        // Explicit shadowing
        new T GetValueFromData(object hardwareData);
    }

    public enum ClockImplementationType : byte
    {
        HOST,
        PCI_EXPRESS,
        PCI
    }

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
        TURBO_MODE_SIX_CORE_MAX_RATIO
    }

    /// <summary>
    /// The bounds are exposed as object, so ushort fan ranges and float temperature or voltage
    /// ranges can share this interface. Callers must unbox to the matching type.
    /// </summary>
    public interface IRange
    {
        object Minimum { get; }
        object Maximum { get; }

        object NormalMin { get; }
        object NormalMax { get; }

        object LowDangerWarningThreshold { get; }
        object HighDangerWarningThreshold { get; }
    }
}
