using System.Collections.Generic;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Monitoring
{
    /// <summary>
    /// Answers one monitor value read.
    /// </summary>
    public delegate void MonitoringImplReadResponse(IMonitoringImpl sender, MonitorID id, ValueID value);

    /// <summary>
    /// A source of monitors: the ones it offers with their last values, and reads of them.
    /// </summary>
    public interface IMonitoringImpl
    {
        IDictionary<IMonitor, ValueID> AvailableMonitors { get; }

        void NotifyMonitorImplSuspend();

        void NotifyMonitorImplResume();

        /// <summary>
        /// Reads the monitors asked for, answering each through the callback; false when one of
        /// them cannot be read.
        /// </summary>
        bool ReadMonitorValue(IList<MonitorID> monitors, MonitoringImplReadResponse callback);
    }
}
