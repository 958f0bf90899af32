using System;

namespace Intel.PerfTune.ServerUtilities.ProcessorDetails
{
    /// <summary>
    /// @ProcessorInfoType Hex values for the processor details. This id'll be used in the CPUId to retrieve the respective processor details
    /// </summary>

    public enum ProcessorInfoType : uint
    {
        // EAX Value passed to identify the Processor Family and Model
        // Correspondsto CPUID 0x00000001   EAX register

        /// <summary>
        /// ProcessorInfoType : Processor family model
        /// </summary>
        PROCESSOR_FAMILY_MODEL = 0x00000001,

        /// <summary>
        /// Processor Turbo available
        /// </summary>
        PROCESSOR_TURBO_AVAILABLE = 0x00000006,

        /// <summary>
        /// Corresponds to CPUID 0x00000006 EAX register, Bit 0
        /// This bit indicates that the processor provides 
        /// Digital temperature sensors which detect temperatures of
        /// individual cores.
        /// </summary>
        PROCESSOR_DIGITAL_THERMAL_SENSOR_AVAILABLE = 0x00000006,

        /// <summary>
        /// ProcessorInfoType : Extended Function Count
        /// </summary>
        PROCESSOR_EXTENDED_FUNCTION_COUNT = 0x80000000,
        
        /// <summary>
        /// ProcessorInfoType : Processor Extended FEatures
        /// </summary>
        PROCESSOR_EXTENDED_FEATURES = 0x80000001,

        /// <summary>
        /// ProcessorInfoType : Processor Brand String ONE
        /// </summary>
        PROCESSOR_BRAND_STRING_ONE = 0x80000002,

        /// <summary>
        /// ProcessorInfoType : Processor Brand String TWO
        /// </summary>
        PROCESSOR_BRAND_STRING_TWO = 0x80000003,

        /// <summary>
        /// ProcessorInfoType : Processor Brand String THREE
        /// </summary>
        PROCESSOR_BRAND_STRING_THREE = 0x80000004
    }
}
