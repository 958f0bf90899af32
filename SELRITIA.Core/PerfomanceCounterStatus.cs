namespace Intel.SELRITIA
{
    /// <summary>
    /// This enumeration is for defining performance counter status.
    /// </summary>
    public enum PerfomanceCounterStatus
    {
        /// <summary>
        /// Performance counter is ready.
        /// </summary>
        Ready = 0x00,

        /// <summary>
        /// Performance counter is not intialized/enabled
        /// </summary>
        Disabled = 0x01,

        /// <summary>
        /// Performance counter is restricted.
        /// </summary>
        AccessDenied = 0x02,

        /// <summary>
        /// Performance counter is not supported on this hardware architecture.
        /// </summary>
        NotSupported = 0x03,

        /// <summary>
        /// Error while getting performance counter.
        /// </summary>
        Win32Error = 0x04,

        /// <summary>
        /// Performance counter operation is invalid.
        /// </summary>
        InvalidOperation = 0x05,

        /// <summary>
        /// Performance counter is not initiallized or Unknown error.
        /// </summary>
        Unknown = 0x06,
    }
}
