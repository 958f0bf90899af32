namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the onUserPreferenceTempUnitChange event.
    /// </summary>
    public delegate void UserPreferenceTempChange();

    /// <summary>
    /// Information for handling the onUserPreferenceClose event.
    /// </summary>
    public delegate void UserPreferenceClose();
}
