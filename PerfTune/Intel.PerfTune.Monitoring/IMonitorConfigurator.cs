using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Monitoring
{
    /// <summary>
    /// Provides the descriptor each monitor is built with, looked up by monitor ID.
    /// </summary>
    public interface IMonitorConfigurator
    {
        /// <summary>
        /// A new descriptor from the monitor's metadata; null when the metadata has none.
        /// </summary>
        MonitorData GetMonitorData(MonitorID id);
    }
}
