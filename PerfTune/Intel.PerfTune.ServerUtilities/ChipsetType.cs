namespace Intel.PerfTune.ServerUtilities
{
    /// <summary>
    /// Chipset type constants.
    /// </summary>
    public enum ChipsetType : uint
    {
        UNKNOWN = 0,

        /// <summary>
        /// This is an alias for X58 (1). The forward reference is legal in an enum, and it does not
        /// use up a value, so IBEX_PEAK is 2 and COUGAR_POINT is 3.
        /// </summary>
        TYLERSBURG = X58,
        /// <summary>
        /// Chipset name of Tylersburg
        /// </summary>
        X58 = 1,
        
        /// <summary>
        /// Chipset name of IbexPeak
        /// </summary>
        IBEX_PEAK,

        /// <summary>
        /// Chipset name of CougarPoint
        /// </summary>
        COUGAR_POINT,
    }
}
