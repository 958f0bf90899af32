using System;
using System.Collections.Generic;

namespace Intel.PerfTune.RemotingBoundary2
{
    public interface IMonitoring
    {
        IList<IMonitor> Monitors { get; }

        MonitorEventArgs GetMonitorValues(IList<MonitorID> monitors);
    }

    public interface IMonitor
    {
        MonitorID ID { get; }

        IDictionary<string, string> Metadata { get; }

        IValue Min { get; }

        IValue Max { get; }

        IDictionary<EnThreshold, IValue> Thresholds { get; }
    }

    /// <summary>
    /// The server's names are Danger_/Normal_ (normal range ends), the client's Low/High
    /// Danger/Warning; both name the same four thresholds.
    /// </summary>
    public enum EnThreshold
    {
        Danger_Low,
        Normal_Low,
        Normal_High,
        Danger_High,
        LowDanger = Danger_Low,
        LowWarning = Normal_Low,
        HighWarning = Normal_High,
        HighDanger = Danger_High
    }

    /// <summary>
    /// A monitor's description: id, category, metadata, range and thresholds.
    /// </summary>
    [Serializable]
    public class MonitorData : IMonitor
    {
        public MonitorData()
        {
            Metadata = new Dictionary<string, string>();
        }

        public MonitorID ID { get; set; }

        public ICategory Category { get; set; }

        public IDictionary<string, string> Metadata { get; set; }

        public IValue Min { get; set; }

        public IValue Max { get; set; }

        public IDictionary<EnThreshold, IValue> Thresholds { get; set; }
    }

    /// <summary>
    /// The values read for some monitors, and when.
    /// </summary>
    [Serializable]
    public class MonitorEventArgs : EventArgs
    {
        public MonitorEventArgs(IDictionary<MonitorID, IValue> values, DateTime? timestamp)
        {
            Values = values;
            Timestamp = timestamp;
        }

        public IDictionary<MonitorID, IValue> Values { get; private set; }

        public DateTime? Timestamp { get; private set; }
    }
}
