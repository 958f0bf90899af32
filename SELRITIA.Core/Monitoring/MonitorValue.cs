/*
 * Holds one monitor reading: a fixed ID, a decimal value, and a string metadata dictionary that
 * callers can still add to. BuildMonitorValue builds one from an XTU monitor and a
 * MonitorEventArgs. It copies the monitor's metadata and adds timestamp, range and threshold
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Monitoring
{
    internal class MonitorValue : IValue
    {
        private string _ID;
        private readonly IDictionary<string, string> _Metadata;
        private decimal _NormalizedValue;

        internal MonitorValue(string id, IDictionary<string, string> metadata, decimal value)
        {
            _ID = id;
            _NormalizedValue = value;

            // A null metadata argument gives an empty dictionary. Otherwise the entries go into a
            // new Dictionary, so the additions made in BuildMonitorValue do not reach the caller's
            // dictionary.
            if( metadata == null )
            {
                _Metadata = new Dictionary<string, string>();
            }
            else
            {
                _Metadata = new Dictionary<string, string > (metadata);
            }
        }

        /// <summary>
        /// None of the lookups on e.Values or monitor.Thresholds are guarded.
        /// XtuMonitor.TryGetMonitorValue catches any exception they raise and reports no value.
        /// </summary>
        internal static Monitoring.MonitorValue BuildMonitorValue(
            PerfTune.RemotingBoundary2.IMonitor monitor, PerfTune.RemotingBoundary2.MonitorEventArgs e )
        {
            Monitoring.MonitorValue value = new MonitorValue(
				( monitor.ID ).ToString(), monitor.Metadata, e.Values[monitor.ID].ID.Normalized );

			// Dictionary.Add throws if the monitor's own metadata already holds any of these keys.
			// A null timestamp is written as the default DateTime.
			value.Metadata.Add( "Timestamp", e.Timestamp.GetValueOrDefault().ToString() );
			value.Metadata.Add( "Max", monitor.Max.ID.Normalized.ToString() );
			value.Metadata.Add( "Min", monitor.Min.ID.Normalized.ToString() );
			value.Metadata.Add( "HighDanger", monitor.Thresholds[PerfTune.RemotingBoundary2.EnThreshold.HighDanger].ID.Normalized.ToString() );
			value.Metadata.Add( "HighWarning", monitor.Thresholds[PerfTune.RemotingBoundary2.EnThreshold.HighWarning].ID.Normalized.ToString() );
			value.Metadata.Add( "LowDanger", monitor.Thresholds[PerfTune.RemotingBoundary2.EnThreshold.LowDanger].ID.Normalized.ToString() );
			value.Metadata.Add( "LowWarning", monitor.Thresholds[PerfTune.RemotingBoundary2.EnThreshold.LowWarning].ID.Normalized.ToString() );

			return  value;
        }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }

        #region IValue
        public string ID
        {
            get { return _ID; }
        }

        public IDictionary<string, string> Metadata
        {
            get { return _Metadata; }
        }

        public decimal Value
        {
            get { return _NormalizedValue; }
        }
        #endregion
    }
}
