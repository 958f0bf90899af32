using System;

namespace Intel.PerfTune.ServerUtilities.ProcessorDetails
{
    /// <summary>
    /// Processor Feature Flags are the OPCodes returned by the CPUID instruction.
    /// The support for the following technology is returned by Win32 API : IsProcessorFeaturePresent
    /// </summary>   
    [Flags]
    public enum ProcessorFeatureFlags : uint
    {
        /// <summary>
        /// Feature flag for CMPXCHG8
        /// </summary>
        CMPXCHG8 = 0x00000001,

        /// <summary>
        /// Feature flag for MMX
        /// </summary>
        MMX = 0x00000002,

        /// <summary>
        /// Feature flag for SSE
        /// </summary>
        SSE = 0x00000004,

        /// <summary>
        /// Feature flag for SSE2
        /// </summary>
        SSE2 = 0x00000008,
        
        /// <summary>
        /// Feature flag for IA-64
        /// </summary>
        IA64 = 0x00000010,
        
        /// <summary>
        /// Feature flags for X64
        /// </summary>
        x64 = 0x00000020,

        /// <summary>
        /// Feature flag for DEP
        /// </summary>
        DEP = 0x00000040,

        /// <summary>
        /// Feature flag for SSE3
        /// </summary>
        SSE3 = 0x00000080,
        
        /// <summary>
        /// Feature flag for VME
        /// </summary>
        VME = 0x00000100,

        /// <summary>
        /// Feature flag for SME
        /// </summary>
        SME = 0x00000200,
        
        /// <summary>
        /// Feature flag for EIST
        /// </summary>
        EIST = 0x00000400,
        
        /// <summary>
        /// Feature flag for SSSE3
        /// </summary>
        SSSE3 = 0x00000800,
        
        /// <summary>
        /// Feature flag for CMPXCHG16B
        /// </summary>
        CMPXCHG16B = 0x00001000,

        /// <summary>
        /// Feature flag for DCA
        /// </summary>
        DCA = 0x00002000,
        
        /// <summary>
        /// Feature flag for SNI
        /// </summary>
        SNI = 0x00004000,
        
        /// <summary>
        /// Feature flag or NNI
        /// </summary>
        NNI = 0x00008000
    }
}
