using System;
using System.Collections.Generic;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Server
{
    /// <summary>
    /// The one object the server publishes: its tuning, monitoring, testing and profiles, and how
    /// its start went.
    /// </summary>
    public class PerfTuneService : MarshalByRefObject, IService
    {
        private readonly Dictionary<string, string> m_Metadata = new Dictionary<string, string>();
        private readonly List<string> m_InitializationErrors = new List<string>();

        public PerfTuneService()
        {
            // Names this start of the service, so a client reports a watchdog timeout once.
            m_Metadata["Instance"] = Guid.NewGuid().ToString();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public ITuning Tuning { get; internal set; }

        public IMonitoring Monitoring { get; internal set; }

        public ITesting Testing { get; internal set; }

        public IProfileStore ProfileStore { get; internal set; }

        public IDictionary<string, string> Metadata
        {
            get { return m_Metadata; }
        }

        public bool Initialized { get; internal set; }

        public IList<string> InitializationErrors
        {
            get { return m_InitializationErrors; }
        }
    }
}
