namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the onSystemInformationClose event.
    /// </summary>
    public delegate void SystemInformationClose();
}
