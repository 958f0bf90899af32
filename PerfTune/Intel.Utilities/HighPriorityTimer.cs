using System;
using System.Threading;

namespace Intel.Utilities
{
    /// <summary>
    /// An interval timer whose Elapsed handlers run on its own highest-priority thread, so that a
    /// busy thread pool cannot delay them (the watchdog ping depends on it). Setting Interval or
    /// Enabled restarts the countdown.
    /// </summary>
    public class HighPriorityTimer
    {
        public delegate void HighPriorityElapsedEventHandler(object sender, DateTime signal_time);

        public event HighPriorityElapsedEventHandler Elapsed;

        private readonly object m_Lock = new object();
        private Thread m_Thread;
        private bool m_Enabled;
        private bool m_AutoReset = true;
        private double m_Interval = 100;

        /// <summary>
        /// true: fire every Interval; false: fire once, then disable.
        /// </summary>
        public bool AutoReset
        {
            get { lock (m_Lock) { return m_AutoReset; } }
            set { lock (m_Lock) { m_AutoReset = value; } }
        }

        /// <summary>
        /// Milliseconds between firings; must be above zero.
        /// </summary>
        public double Interval
        {
            get { lock (m_Lock) { return m_Interval; } }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                lock (m_Lock)
                {
                    m_Interval = value;
                    Monitor.PulseAll(m_Lock);
                }
            }
        }

        public bool Enabled
        {
            get { lock (m_Lock) { return m_Enabled; } }
            set
            {
                lock (m_Lock)
                {
                    m_Enabled = value;
                    if (m_Enabled && m_Thread == null)
                    {
                        m_Thread = new Thread(Run);
                        m_Thread.IsBackground = true;
                        m_Thread.Priority = ThreadPriority.Highest;
                        m_Thread.Name = "HighPriorityTimer";
                        m_Thread.Start();
                    }
                    Monitor.PulseAll(m_Lock);
                }
            }
        }

        private void Run()
        {
            Monitor.Enter(m_Lock);
            try
            {
                while (m_Enabled)
                {
                    // A pulse means Interval or Enabled changed: start the countdown again.
                    if (Monitor.Wait(m_Lock, TimeSpan.FromMilliseconds(m_Interval)) || !m_Enabled)
                    {
                        continue;
                    }
                    m_Enabled = m_AutoReset;
                    HighPriorityElapsedEventHandler handler = Elapsed;
                    Monitor.Exit(m_Lock);
                    try
                    {
                        if (handler != null)
                        {
                            handler(this, DateTime.Now);
                        }
                    }
                    finally
                    {
                        Monitor.Enter(m_Lock);
                    }
                }
                m_Thread = null;
            }
            finally
            {
                Monitor.Exit(m_Lock);
            }
        }
    }
}
