namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the onPaletteReset event.
    /// </summary>
    /// <param name="strPaletteName">Palette name</param>
    public delegate void PaletteReset(string strPaletteName);

    /// <summary>
    /// Information for handling the onPaletteApply event.
    /// </summary>
    /// <param name="paletteName">Name of the palette</param>
    public delegate void PaletteApply(string paletteName);

    /// <summary>
    /// Information for handling the onPaletteAbort event.
    /// </summary>
    public delegate void PaletteClose();
}

namespace Intel.SELRITIA
{
    /// <summary>
    /// Indicate what palette type.
    /// </summary>
    public enum PaletteTypes
    {
        /// <summary>
        /// Processor palette.
        /// </summary>
        ProcessorPalette = 0,

        /// <summary>
        /// Memory palette.
        /// </summary>
        MemoryPalette,

        /// <summary>
        /// Bus speed palette.
        /// </summary>
        BusSpeedPalette,

        /// <summary>
        /// Cooling palette.
        /// </summary>
        CoolingPalette,
    }
}
