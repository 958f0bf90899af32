namespace Intel.PerfTune.ServerUtilities.ProcessorDetails
{
    using System;

    /// <summary>
    /// Where each ProcessorDataType sits in the register (CPUID leaf or MSR code) it is read from:
    /// its bit mask, and whether a value read has it set.
    /// </summary>
    public static class ProcessorDataCompare
    {
        /// <summary>
        /// The mask of the data's bits; for a read-modify-write it selects the bits to replace.
        /// </summary>
        public static ulong GetAndMaskForDataType(ProcessorDataType dataType)
        {
            switch (dataType)
            {
                case ProcessorDataType.MAX_NON_TURBO_RATIO:
                case ProcessorDataType.PROCESSOR_MAX_NON_TURBO_RATIO:
                case ProcessorDataType.PROCESSOR_TURBO_MODE_ONE_CORE_MAX_RATIO:
                case ProcessorDataType.PROCESSOR_TURBO_MODE_TWO_CORE_MAX_RATIO:
                case ProcessorDataType.PROCESSOR_TURBO_MODE_THREE_CORE_MAX_RATIO:
                case ProcessorDataType.PROCESSOR_TURBO_MODE_FOUR_CORE_MAX_RATIO:
                case ProcessorDataType.PROCESSOR_TURBO_MODE_FIVE_CORE_MAX_RATIO:
                case ProcessorDataType.PROCESSOR_TURBO_MODE_SIX_CORE_MAX_RATIO:
                    return 0xFF;                    // the ratio, a byte
                case ProcessorDataType.PROCESSOR_TURBO_MODE_AVAILABLE:
                    return 0x2;                     // CPUID.06H:EAX bit 1
                case ProcessorDataType.PROCESSOR_DIGITAL_THERMAL_SENSOR_AVAILABLE_BIT:
                    return 0x1;                     // CPUID.06H:EAX bit 0
                case ProcessorDataType.PROCESSOR_TURBO_MODE_ENABLE:
                    return 0x4000000000;            // bit 38
                case ProcessorDataType.PROCESSOR_TURBO_MODE_CURRENT_POWER_MAX_ENABLE:
                    return 0x80008000;              // bit 31 current override, bit 15 power override
                case ProcessorDataType.PROCESSOR_TURBO_MODE_POWER_MAX:
                    return 0x7FFF;                  // bits 14..0, 1/8 W
                case ProcessorDataType.PROCESSOR_TURBO_MODE_CURRENT_MAX:
                    return 0x7FFF0000;              // bits 30..16, 1/8 A
                case ProcessorDataType.PROCESSOR_TURBO_MODE_CURRENT_LIMITER:
                    return 0x80000000;              // bit 31
                case ProcessorDataType.PROCESSOR_RATIO_LIMIT_PROGRAMMABLE:
                    return 0x10000000;              // bit 28
                case ProcessorDataType.PROCESSOR_THERMAL_STATUS_BIT:
                    return 0x1;                     // IA32_THERM_STATUS bit 0
                case ProcessorDataType.PROCESSOR_THERMAL_STATUS_LOG_BIT:
                    return 0x2;                     // bit 1
                case ProcessorDataType.PROCESSOR_EXTERNAL_STATUS_BIT:
                    return 0x4;                     // bit 2 (PROCHOT#)
                case ProcessorDataType.PROCESSOR_EXTERNAL_PROCHOT_LOG_BIT:
                    return 0x8;                     // bit 3
                default:
                    throw new ArgumentOutOfRangeException("dataType", dataType, "No register mask for this processor data");
            }
        }

        /// <summary>True when any of the data's bits is set in the value read.</summary>
        public static bool Compare(ProcessorDataType dataType, ulong value)
        {
            return (value & GetAndMaskForDataType(dataType)) != 0;
        }
    }
}
