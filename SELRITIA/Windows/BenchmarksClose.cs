namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Information for handling the onBenchmarkWizardClose event.
    /// </summary>
    public delegate void BenchmarksClose();
}
