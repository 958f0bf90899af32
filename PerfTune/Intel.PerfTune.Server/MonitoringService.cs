using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Intel.PerfTune.Monitoring;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Server
{
    /// <summary>
    /// The service's monitoring: the monitors of the plugin manager's monitoring implementations,
    /// and reads of their current values.
    /// </summary>
    public class MonitoringService : MarshalByRefObject, IMonitoring
    {
        /// <summary>
        /// How long a read waits for the implementations to answer.
        /// </summary>
        private const int ReadTimeoutMs = 5000;

        private readonly IList<IMonitoringImpl> m_Implementations;

        public MonitoringService(IList<IMonitoringImpl> implementations)
        {
            // The plugin manager lists one implementation per monitor, so the same one repeats.
            m_Implementations = implementations.Distinct().ToList();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public IList<IMonitor> Monitors
        {
            get { return m_Implementations.SelectMany(m => m.AvailableMonitors.Keys).ToList(); }
        }

        /// <summary>
        /// Asks each implementation for the monitors it offers and waits for their answers; a
        /// monitor that no implementation offers, or that does not answer in time, is left out.
        /// </summary>
        public MonitorEventArgs GetMonitorValues(IList<MonitorID> monitors)
        {
            Dictionary<MonitorID, IValue> values = new Dictionary<MonitorID, IValue>();
            List<MonitorID> pending = new List<MonitorID>(monitors);
            bool done = false;
            using (CountdownEvent answered = new CountdownEvent(1))
            {
                foreach (IMonitoringImpl implementation in m_Implementations)
                {
                    List<MonitorID> own = pending.Where(id => implementation.AvailableMonitors.Keys.Any(m => m.ID.Equals(id))).ToList();
                    if (own.Count == 0)
                    {
                        continue;
                    }
                    pending.RemoveAll(own.Contains);
                    answered.AddCount(own.Count);
                    HashSet<MonitorID> waiting = new HashSet<MonitorID>(own);
                    MonitoringImplReadResponse response = (sender, id, value) =>
                    {
                        lock (values)
                        {
                            if (!done && waiting.Remove(id))
                            {
                                values[id] = new Value(value);
                                answered.Signal();
                            }
                        }
                    };
                    if (!implementation.ReadMonitorValue(own, response))
                    {
                        lock (values)
                        {
                            answered.Signal(waiting.Count);
                            waiting.Clear();
                        }
                    }
                }
                answered.Signal();
                answered.Wait(ReadTimeoutMs);
                lock (values)
                {
                    // An answer that comes later no longer signals the disposed event.
                    done = true;
                }
            }
            lock (values)
            {
                return new MonitorEventArgs(new Dictionary<MonitorID, IValue>(values), DateTime.Now);
            }
        }
    }
}
