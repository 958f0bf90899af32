namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// The on apply value.
    /// </summary>
    /// <param name="m_bReboot">
    /// The m_b reboot.
    /// </param>
    public delegate void OnApplyValue(bool m_bReboot);

    /// <summary>
    ///     The user preference close delegate.
    /// </summary>
    public delegate void UserPreferenceClose();

    /// <summary>
    ///     The user preference temp change delegate.
    /// </summary>
    public delegate void UserPreferenceTempChange();

    /// <summary>
    ///     The monitoring close delegate.
    /// </summary>
    public delegate void MonitoringClose();

    /// <summary>
    ///     The system information close delegate.
    /// </summary>
    public delegate void SystemInformationClose();
}
