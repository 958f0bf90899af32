using System.Collections.Generic;
using System.Threading;

namespace Intel.Utilities
{
    /// <summary>
    /// Calls a callback once after a delay, then lets its timer go.
    /// </summary>
    public static class TimerSingleUse
    {
        /// <summary>
        /// Timers waiting to fire; held here so they are not collected before they fire.
        /// </summary>
        private static readonly HashSet<Timer> m_Pending = new HashSet<Timer>();

        public static void CreateAndFire(TimerCallback callback, object state, int dueTime)
        {
            Timer timer = null;
            lock (m_Pending)
            {
                timer = new Timer(delegate(object s)
                {
                    lock (m_Pending)
                    {
                        m_Pending.Remove(timer);
                    }
                    timer.Dispose();
                    callback(s);
                }, state, Timeout.Infinite, Timeout.Infinite);
                m_Pending.Add(timer);
                timer.Change(dueTime, Timeout.Infinite);
            }
        }
    }
}
