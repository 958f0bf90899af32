using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Intel.PerfTune.ServerUtilities
{
    /// <summary>
    /// Keeps the system from going to sleep while any object is registered (a stress test that is
    /// running, say): the system idle timer is reset every 30 seconds until the last one
    /// unregisters. Where the host has no such call (not Windows), registering only keeps count.
    /// </summary>
    public static class SleepInterface
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const int KEEP_AWAKE_INTERVAL_MS = 30000;

        private static readonly object TheLock = new object();
        private static readonly HashSet<object> TheRegistered = new HashSet<object>();
        private static Timer TheTimer;
        private static bool TheCallAvailable = true;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void RegisterForSleepCoverage(object obj)
        {
            lock (TheLock)
            {
                if (TheRegistered.Add(obj) && TheTimer == null)
                {
                    TheTimer = new Timer(KeepAwake, null, 0, KEEP_AWAKE_INTERVAL_MS);
                }
            }
        }

        public static void UnregisterForSleepCoverage(object obj)
        {
            lock (TheLock)
            {
                if (TheRegistered.Remove(obj) && TheRegistered.Count == 0 && TheTimer != null)
                {
                    TheTimer.Dispose();
                    TheTimer = null;
                }
            }
        }

        private static void KeepAwake(object state)
        {
            lock (TheLock)
            {
                if (TheRegistered.Count == 0 || !TheCallAvailable)
                {
                    return;
                }
                try
                {
                    SetThreadExecutionState(ES_SYSTEM_REQUIRED);
                }
                catch (DllNotFoundException)
                {
                    TheCallAvailable = false;
                }
                catch (EntryPointNotFoundException)
                {
                    TheCallAvailable = false;
                }
            }
        }
    }
}
