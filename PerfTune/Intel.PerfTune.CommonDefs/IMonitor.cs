using System;

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// A monitored item's bands: low warning, normal minimum and maximum, high warning.
    /// </summary>
    public interface IMonitor
    {
        IComparable LowWarningThreshold { get; }
        IComparable NormalMin { get; }
        IComparable NormalMax { get; }
        IComparable HighWarningThreshold { get; }
    }

    public interface IMonitor<T> : IMonitor
    {
        new T LowWarningThreshold { get; set; }
        new T NormalMin { get; set; }
        new T NormalMax { get; set; }
        new T HighWarningThreshold { get; set; }
    }
}
