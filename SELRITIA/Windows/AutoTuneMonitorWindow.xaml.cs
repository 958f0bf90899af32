namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the onMonitoringClose event.
    /// </summary>
    /// <param name="bAutoTuneAborted">Indicates whether a tuning has been aborted before reaching the notification mode</param>
    public delegate void AutoTuneMonitorClose(bool bAutoTuneAborted);
}
