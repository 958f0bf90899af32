using System;

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Status of a command response; the flags of every fault met are or-ed together.
    /// </summary>
    [Flags]
    public enum ErrorTypes
    {
        NoError = 0,
        HardwareMethodCallError = 1,
        HardwareDeviceNotReady = 2,
        GeneralHardwareError = 4,
        REQ_FUNCTIONALITY_ERROR = 8,
        STANDARD_CAST_TO_NATIVE_FAILURE = 16
    }
}
