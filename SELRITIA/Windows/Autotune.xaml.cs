namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Indicates TwoButton State
    /// </summary>
    public enum TwoButtonState
    {
        /// <summary>
        ///  To show no button is clicked
        /// </summary>
        None = 0,
        /// <summary>
        ///  To show Left Button is clicked
        /// </summary>
        LeftButtonClicked,
        /// <summary>
        ///  To show Right Button is clicked
        /// </summary>
        RightButtonClicked,
    }

    /// <summary>
    /// Information for handling the onAutoTuneWizardClose event.
    /// </summary>
    public delegate void AutoTuneWizardClose();

    /// <summary>
    /// Information for handling the onAutoTuneSummaryClose event.
    /// </summary>
    public delegate void AutoTuneSummaryClose();
}
