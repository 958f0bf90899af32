namespace Intel.PerfTune.ServerUtilities.ProcessorDetails
{
    /// <summary>
    /// @MsrAddressCodeEnum : Address Codes for the different MSR registry Address in the Processor
    /// </summary>
    public enum MsrAddressCodeEnum
    {
        /// <summary>
        /// Turbo Mode available Msr
        /// </summary>
        TurboModeAvailable = 1,

        /// <summary>
        /// Turbo Mode enable Msr
        /// </summary>
        TurboModeEnable = 2,

        /// <summary>
        /// Msr for Turbo Mode 1 Core Ratio Limit
        /// </summary>
        TurboMode1CoreRatioLimit = 3,

        /// <summary>
        /// Msr for Turbo Mode 2 Core Ratio Limit
        /// </summary>
        TurboMode2CoreRatioLimit = 4,

        /// <summary>
        /// Msr for Turbo Mode 3 Core Ratio Limit
        /// </summary>
        TurboMode3CoreRatioLimit = 5,

        /// <summary>
        /// Msr for Turbo Mode 4 Core Ratio Limit
        /// </summary>
        TurboMode4CoreRatioLimit = 6,

        /// <summary>
        /// Msr for Turbo Mode 5 Core Ratio Limit
        /// </summary>
        TurboMode5CoreRatioLimit = 7,

        /// <summary>
        /// Msr for Turbo Mode 6 Core Ratio Limit
        /// </summary>
        TurboMode6CoreRatioLimit = 8,

        /// <summary>
        /// Msr for Turbo Mode Power Current Max Setting
        /// </summary>
        TurboModePowerCurrentMaxSetting = 9,

        /// <summary>
        /// Msr for Turbo Mode Power Max Value
        /// </summary>
        TurboModePowerMaxValue = 10,
        
        /// <summary>
        /// Msr for Turbo Mode Current Max value
        /// </summary>
        TurboModeCurrentMaxValue = 11,

        /// <summary>
        /// Msr for Ratio Limit Programmable
        /// </summary>
        RatioLimitProgrammable = 12,

        /// <summary>
        /// Msr for Performance Global Control
        /// </summary>
        PerfGlobalControl=13,

        /// <summary>
        /// Msr for Fixed Counter Control
        /// </summary>
        FixedCtrControl=14,

        /// <summary>
        /// Msr for Fixed Counter 0
        /// </summary>
        FixedCtr1=15,

        /// <summary>
        /// Msr for Fixed Counter 1
        /// </summary>
        FixedCtr2=16,

        /// <summary>
        /// Msr for Max Non Turbo Ratio
        /// </summary>
        MaxNonTurboRatio = 17,

        /// <summary>
        /// Msr for IA 32 Thermal Status
        /// </summary>
        IA32ThermStatus = 18,

        /// <summary>
        /// Msr for Microcode Update Signature
        /// </summary>
        MicrocodeUpdateSig = 19,

        /// <summary>
        /// MSR for Core and Thread count
        /// </summary>
        CoreThreadCount = 20,

        /// <summary>
        /// Msr for IA32 Temperature Target
        /// </summary>
        IA32TemperatureTarget = 21,
    }
}
