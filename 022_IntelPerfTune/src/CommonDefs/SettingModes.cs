namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Mode for TCO Setting Optimization. 
    /// </summary>
    public enum SettingModes
    {  
        /// <summary>
        /// @Discrete
        /// </summary>
        Discrete = 0,

        /// <summary>
        /// @Continuous
        /// </summary>
        Continuous,

        /// <summary>
        /// @Monitor
        /// </summary>
        Monitor,

        /// <summary>
        /// @None
        /// </summary>
        None,
    }
}
