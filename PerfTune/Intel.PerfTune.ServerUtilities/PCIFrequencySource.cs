namespace Intel.PerfTune.ServerUtilities
{
    /// <summary>
    /// Source of the PCI frequency.
    /// </summary>
    public enum PCIFrequencySource
    {
        /// <summary>
        /// @UNDEFINED
        /// </summary>
        UNDEFINED = 0,

        /// <summary>
        /// @PCI
        /// </summary>
        PCI = 1,

        /// <summary>
        /// @HostClockFrequency
        /// </summary>
        HostClockFrequency = 2,

        /// <summary>
        /// @PCIe
        /// </summary>
        PCIe = 3
    }
}
