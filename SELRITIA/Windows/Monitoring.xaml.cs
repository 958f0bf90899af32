namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the onMonitoringClose event.
    /// </summary>
    public delegate void MonitoringClose();
}
