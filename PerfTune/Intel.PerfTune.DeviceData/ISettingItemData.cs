using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;
using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// Implements the running value storage management of a setting for any synchronous or asynchronous access.
    /// </summary>
    public interface ISettingItemData<T> : IItemData<T>, IInitializedSetting<T>, IParameterInput<T>, IParameterReader<T>, ISettingItemData
    {
        /// <summary>
        /// Generates a set of hardware commands that commands to write the device configuration running with a 'run during OS' setting value of the setting.
        /// These commands if required will need separate execution, asserting their execution is not the responsibility of this method.
        ///
        /// According to the implementation of the setting the set of command may be empty.
        /// </summary>
        /// <param name="appliedSetting">Input, the setting value that will be applied</param>
        /// <param name="hwResponse">delegate fired when the hardware command result is back</param>
        /// <param name="exceptionContext">exception context that is propagated to any exception generated</param>
        /// <returns> The set of commands to write the run time value of the setting, empty if writing is not possible or needed</returns>
        List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext);

        /// <summary>
        /// Generates a set of hardware commands to set the configuration running with a 'nonvolatile' setting value of the setting.
        /// For all, non-volatile memory, this would mean to save in NVM for others this may generate commands to program a device.
        ///
        /// According to the implementation of the setting the set of command may be empty.
        /// </summary>
        /// <param name="commitSetting">Input, the setting value that will be committed</param>
        /// <param name="hwResponse">delegate fired when the hardware command result is back</param>
        /// <param name="exceptionContext">exception context that is propagated to any exception generated</param>
        /// <returns> The set of commands to save the application time setting of the setting, empty if saving is not possible or needed</returns>
        List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext);
    }
}
