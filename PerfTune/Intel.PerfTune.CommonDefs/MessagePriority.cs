namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Priority of a message.
    /// </summary>
    public enum MessagePriority
    {
        /// <summary>
        /// @High
        /// </summary>
        High = 1,

        /// <summary>
        /// @Normal
        /// </summary>
        Normal = 2,

        /// <summary>
        /// @Low
        /// </summary>
        Low = 3
    }
}
