namespace Intel.PerfTune.ServerUtilities
{
    /// <summary>
    /// @IPlatformDetails : Interface to Platform Details
    /// </summary>
    public interface IPlatformDetails
    {
        /// <summary>        
        /// @PCIFrequencySource
        /// </summary>
        PCIFrequencySource PCISource
        {
            // Read-only. This says which source clock the PCI frequency is taken from, and
            // UNDEFINED (0) is the default.
            get;
        }

        /// <summary>        
        /// @PCIRatio
        /// </summary>
        float PCIRatio
        {
            // This ratio is a float, so fractional PCI ratios are allowed.
            get;
        }

        /// <summary>        
        /// @Chipset
        /// </summary>
        ChipsetType Chipset
        {
            get;
        }
    }
}
