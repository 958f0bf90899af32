namespace Intel.PerfTune.Instrumentation.Core
{
    /// <summary>
    /// The server's logger: Logger.Trace(...) and LoggerBase&lt;Logger&gt;.Trace(...) are the same
    /// calls, writing to the trace source "Intel.PerfTune.Instrumentation.Core.Logger".
    /// </summary>
    public sealed class Logger : LoggerBase<Logger>
    {
        private Logger()
        {
        }
    }
}
