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

        /// <summary>
        /// @Immediate
        /// </summary>
        Immediate,

        /// <summary>
        /// @Deferred: a Continuous setting whose value is applied later.
        /// </summary>
        Deferred,

        /// <summary>
        /// @Delayed: a Discrete setting whose value is applied later.
        /// </summary>
        Delayed,

        /// <summary>
        /// @NoPverifyNoRestore
        /// </summary>
        NoPverifyNoRestore,
    }
}
