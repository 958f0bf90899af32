using System;
using System.Collections.ObjectModel;
using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// A setting as the device layer hands it over once it has been read from the hardware: its
    /// value, its value at boot and its default, and what may be done with it.
    /// </summary>
    public interface IInitializedSetting : IParameterInput
    {
        bool IsRebootRequired { get; }
        IComparable SystemDefaultValue { get; }
        IComparable ValueOnBoot { get; }
        bool CommitSupported { get; }
    }

    public interface IInitializedSetting<T> : IInitializedSetting, IParameterInput<T>
    {
    }

    /// <summary>
    /// A setting whose knob is built by a more specific factory (the cooling knobs) than the
    /// plain one.
    /// </summary>
    public interface IInitializedSettingDeferred : IInitializedSetting
    {
    }

    public interface IInitializedContinuousSetting : IInitializedSetting, IParameterReaderContinuousNumeric
    {
        new IComparable Minimum { get; }
        new IComparable Maximum { get; }
    }

    public interface IInitializedContinuousSetting<T> : IInitializedContinuousSetting, IInitializedSetting<T>, IParameterReaderContinuousNumeric<T>
    {
        new T Minimum { get; }
        new T Maximum { get; }
    }

    public interface IInitializedDiscreteSetting : IInitializedSetting, IParameterReaderDiscrete
    {
        new ReadOnlyCollection<IComparable> SupportedValues { get; }
        void UnionSupportedValues(ReadOnlyCollection<IComparable> values);
    }

    public interface IInitializedDiscreteSetting<T> : IInitializedDiscreteSetting, IInitializedSetting<T>, IParameterInputDiscrete<T>
    {
    }

    #region Heceta fan and thermal settings

    /// <summary>
    /// Fan controllers' operating mode (automatic or manual).
    /// </summary>
    public interface IInitializedHecetaOperatingModeSetting : IInitializedDiscreteSetting<ThermalControlMode>, IInitializedSettingDeferred
    {
    }

    /// <summary>
    /// A fan controller's duty cycle, with the fans it drives.
    /// </summary>
    public interface IInitializedFanControllerConfigSetting : IInitializedContinuousSetting<float>, IInitializedSettingDeferred
    {
        byte[] FanUsages { get; }
    }

    /// <summary>
    /// An automatic fan controller's duty cycle, with the fans it drives and the temperatures it
    /// follows.
    /// </summary>
    public interface IInitializedHecetaAutoFanControllerConfigSetting : IInitializedFanControllerConfigSetting
    {
        byte[] TempUsages { get; }
    }

    /// <summary>
    /// Whether an automatic fan controller may turn its fans off below the minimum duty cycle.
    /// </summary>
    public interface IInitializedHecetaDutyCycleOffSetting : IInitializedDiscreteSetting<bool>, IInitializedSettingDeferred
    {
        byte[] FanUsages { get; }
        byte[] TempUsages { get; }
    }

    /// <summary>
    /// A zone's minimum temperature.
    /// </summary>
    public interface IInitializedHecetaMinTempSetting : IInitializedContinuousSetting<float>, IInitializedSettingDeferred
    {
        byte TempUsage { get; }
    }

    /// <summary>
    /// A zone's all-fans-on temperature.
    /// </summary>
    public interface IInitializedAllOnTempSetting : IInitializedContinuousSetting<float>, IInitializedSettingDeferred
    {
        byte TempUsage { get; }
    }

    /// <summary>
    /// A zone's temperature range above its minimum.
    /// </summary>
    public interface IInitializedHecetaTempRangeSetting : IInitializedDiscreteSetting<float>, IInitializedSettingDeferred
    {
        byte TempUsage { get; }
    }

    #endregion
}
