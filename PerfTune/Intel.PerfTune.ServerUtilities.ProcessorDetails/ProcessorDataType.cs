namespace Intel.PerfTune.ServerUtilities.ProcessorDetails
{
    /// <summary>
    /// @ProcessorDataType : Lists the different Processor Info types ready for the user of the MasterControl
    /// </summary>
    public enum ProcessorDataType
    {
        /// <summary>
        /// Max Non-Turbo Ratio
        /// </summary>
        MAX_NON_TURBO_RATIO = 1,

        /// <summary>
        /// Processor turbo mode available. 
        /// </summary>
        PROCESSOR_TURBO_MODE_AVAILABLE,

        /// <summary>
        /// Processor turbo mode enable. 
        /// </summary>
        PROCESSOR_TURBO_MODE_ENABLE,

        /// <summary>
        /// Processor turbo mode CurrentMax Power. 
        /// </summary>
        PROCESSOR_TURBO_MODE_CURRENT_POWER_MAX_ENABLE,

        /// <summary>
        /// Processor turbo mode CurrentMAX
        /// </summary>
        PROCESSOR_TURBO_MODE_CURRENT_MAX,

        /// <summary>
        /// Processor turbo mode MAX Power
        /// </summary>
        PROCESSOR_TURBO_MODE_POWER_MAX,

        /// <summary>
        /// Processor turbo mode Current Limiter.
        /// </summary>
        PROCESSOR_TURBO_MODE_CURRENT_LIMITER,

        /// <summary>
        /// Processor turbo mode 1 Core Max Ratio
        /// </summary>
        PROCESSOR_TURBO_MODE_ONE_CORE_MAX_RATIO,

        /// <summary>
        /// Processor turbo mode 2 Core Max Ratio
        /// </summary>
        PROCESSOR_TURBO_MODE_TWO_CORE_MAX_RATIO,

        /// <summary>
        /// Processor turbo mode Three Core Max Ratio
        /// </summary>
        PROCESSOR_TURBO_MODE_THREE_CORE_MAX_RATIO,

        /// <summary>
        /// Processor turbo mode Four Core Max Ratio
        /// </summary>
        PROCESSOR_TURBO_MODE_FOUR_CORE_MAX_RATIO,

        /// <summary>
        /// Processor turbo mode Five core max Ratio
        /// </summary>
        PROCESSOR_TURBO_MODE_FIVE_CORE_MAX_RATIO,

        /// <summary>
        /// Processor turbo mode Six Core Max Ratio
        /// </summary>
        PROCESSOR_TURBO_MODE_SIX_CORE_MAX_RATIO,

        /// <summary>
        /// Processor Ratio Limit Programmable
        /// </summary>
        PROCESSOR_RATIO_LIMIT_PROGRAMMABLE,

        /// <summary>
        /// Processor Max Non Turbo Ratio
        /// </summary>
        PROCESSOR_MAX_NON_TURBO_RATIO,

        /// <summary>
        /// Processor Digital Thermal Sensor Available bit
        /// </summary>
        PROCESSOR_DIGITAL_THERMAL_SENSOR_AVAILABLE_BIT,

        /// <summary>
        /// Processort Thermal Status Log bit
        /// </summary>
        PROCESSOR_THERMAL_STATUS_LOG_BIT,

        /// <summary>
        /// Processor External Prochot Log bit
        /// </summary>
        PROCESSOR_EXTERNAL_PROCHOT_LOG_BIT,

        /// <summary>
        /// Processor Thermal Status
        /// </summary>
        PROCESSOR_THERMAL_STATUS_BIT,

        /// <summary>
        /// Processor External Status
        /// </summary>
        PROCESSOR_EXTERNAL_STATUS_BIT,
    }
}
