/*
 * Adds four thresholds on top of a numeric range for monitor items: a low warning level, a normal
 * band and a high warning level. It exposes them both as typed values and as IComparable through
 * IMonitor. The seven-argument constructor enforces their ordering, but the property setters
 * assign without rechecking it.
 */
using System;
using Intel.PerfTune.CommonDefs;
namespace Intel.PerfTune.DeviceData
{
    using HecetaInfo = Intel.PerfTune.DeviceData.Thermals.HecetaInfo;

    internal abstract class MonitorItemData<T> : NumericRangeData<T>, IMonitor<T> where T : struct, IComparable
    {
        protected T m_LowWarningThreshold;
        protected T m_NormalMin;
        protected T m_NormalMax;
        protected T m_HighWarningThreshold;

        /// <summary>
        /// Without explicit thresholds, both warning levels and the normal band collapse onto min
        /// and max.
        /// </summary>
        public MonitorItemData(ItemId item, T min, T max)
            : base(min, max, item, false, false, SettingModes.Monitor)
        {
            m_LowWarningThreshold = min;
            m_NormalMin = min;
            m_NormalMax = max;
            m_HighWarningThreshold = max;
        }

        public MonitorItemData(ItemId item, T range_min, T range_max, T normal_min, T normal_max,
            T warning_danger_low, T warning_danger_high)
            : base(range_min, range_max, item, false, false, SettingModes.Monitor)
        {


            // The checks require range_min <= warning_danger_low <= normal_min <= normal_max <=
            // warning_danger_high <= range_max, and equal neighbours pass. For example, a range of
            // 0 to 100 with warnings at 10 and 90 and a normal band of 20 to 80 is accepted, while
            // a normal_min of 5 fails the second check.
            if (warning_danger_low.CompareTo(range_min) < 0)
            {
                throw new ArgumentException("warning_danger_low must be >= than range_min");
            }

            if (normal_min.CompareTo(warning_danger_low) < 0)
            {
                throw new ArgumentException("normal_min must be >= than warning_danger_low");
            }

            if (normal_max.CompareTo(normal_min) < 0)
            {
                throw new ArgumentException("normal_max must be >= than normal_min");
            }

            if (warning_danger_high.CompareTo(normal_max) < 0)
            {
                throw new ArgumentException("warning_danger_high must be >= than normal_max");
            }

            if (range_max.CompareTo(warning_danger_high) < 0)
            {
                throw new ArgumentException("range_max must be >= than warning_danger_high");
            }

            m_LowWarningThreshold = warning_danger_low;
            m_NormalMin = normal_min;
            m_NormalMax = normal_max;
            m_HighWarningThreshold = warning_danger_high;
        }

        #region IMonitor<T> Members

        public T LowWarningThreshold
        {
            get { return m_LowWarningThreshold; }
            set { m_LowWarningThreshold = value; }
        }

        public T NormalMin
        {
            get { return m_NormalMin; }
            set { m_NormalMin = value; }
        }

        public T NormalMax
        {
            get { return m_NormalMax; }
            set { m_NormalMax = value; }
        }

        public T HighWarningThreshold
        {
            get { return m_HighWarningThreshold; }
            set { m_HighWarningThreshold = value; }
        }

        #endregion

        #region IMonitor Members

        /// <summary>
        /// These explicit IMonitor members box the typed thresholds as IComparable for callers that
        /// do not know T.
        /// </summary>
        IComparable IMonitor.LowWarningThreshold => LowWarningThreshold;

        IComparable IMonitor.NormalMin => NormalMin;

        IComparable IMonitor.NormalMax => NormalMax;

        IComparable IMonitor.HighWarningThreshold => HighWarningThreshold;

        #endregion
    }
}
