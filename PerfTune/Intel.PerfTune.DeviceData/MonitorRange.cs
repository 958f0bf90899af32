using System;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// The range of a monitor or setting: its limits, its normal band and its warning thresholds.
    /// With only the limits given, the normal band and the thresholds are the limits.
    /// </summary>
    public class MonitorRange<T> : IRange where T : struct, IConvertible
    {
        private readonly T m_Minimum;
        private readonly T m_Maximum;
        private readonly T m_NormalMin;
        private readonly T m_NormalMax;
        private readonly T m_LowWarning;
        private readonly T m_HighWarning;

        public MonitorRange(T min, T max)
            : this(min, max, min, max, min, max)
        {
        }

        public MonitorRange(T range_min, T range_max, T normal_min, T normal_max, T warning_low, T warning_high)
        {
            m_Minimum = range_min;
            m_Maximum = range_max;
            m_NormalMin = normal_min;
            m_NormalMax = normal_max;
            m_LowWarning = warning_low;
            m_HighWarning = warning_high;
        }

        public float Minimum { get { return Convert.ToSingle(m_Minimum); } }
        public float Maximum { get { return Convert.ToSingle(m_Maximum); } }
        public float NormalMin { get { return Convert.ToSingle(m_NormalMin); } }
        public float NormalMax { get { return Convert.ToSingle(m_NormalMax); } }
        public float LowDangerWarningThreshold { get { return Convert.ToSingle(m_LowWarning); } }
        public float HighDangerWarningThreshold { get { return Convert.ToSingle(m_HighWarning); } }
    }
}
