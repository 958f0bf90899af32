namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// Interface for getting/Setting
    /// auto tune values
    /// </summary>
    public interface IAutoTuneInput
    {

        /// <summary>
        /// Selectors for one session, matching the arguments of IAutoTuneManager.Start.
        /// </summary>
        string ScriptID { get; }
        string TuningTimeID { get; }
        string VoltageSpecificationID { get; }
    }
}
