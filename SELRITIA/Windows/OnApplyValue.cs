namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the apply value event.
    /// </summary>
    /// <param name="m_bReboot">Indicates whether a reboot is needed</param>
    public delegate void OnApplyValue(bool m_bReboot);
}
