namespace Intel.PerfTune.ServerUtilities
{
    /// <summary>
    /// Status for the Setting/Monitor control.
    /// </summary>
    public enum ProcessingState
    {
        /// <summary>
        /// @Started
        /// </summary>
        Started = 1,
        
        /// <summary>
        /// @Stopped
        /// </summary>
        Stopped = 2,
        
        /// <summary>
        /// @Paused
        /// </summary>
        Paused = 3
    }
}
