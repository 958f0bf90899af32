namespace Intel.SELRITIA.UI.Windows.Palettes
{
    /// <summary>
    ///     The palette action delegate.
    /// </summary>
    /// <param name="sender">
    ///     The sender.
    /// </param>
    public delegate void PaletteActionDelegate(object sender);
}
