namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Identifies one command and its responses; EventIdGenerator hands them out from 1 upward.
    /// </summary>
    public enum EventId : long
    {
    }
}
