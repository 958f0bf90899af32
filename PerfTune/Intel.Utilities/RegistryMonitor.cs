/*
 * Polls a registry key twice a second and raises Changed when its values differ from the previous
 * poll. StartMonitor opens the key from its full name, records a first snapshot as the baseline
 * and starts a timer. On each tick, Poll rebuilds the snapshot under the lock and compares it with
 * the stored one. StopMonitor runs with that lock held, so a poll never reads a key while it is
 * being closed.
 */
using System;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Intel.Utilities
{
    /// <summary>
    /// Raises Changed when a value under a registry key is added, removed or changed. The key's
    /// values are compared with the last look twice a second, which works on every registry,
    /// Mono's file-backed one included.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        private const int POLL_INTERVAL_MS = 500;

        private readonly object m_Lock = new object();
        private Timer m_Timer;
        private RegistryKey m_Key;
        private string m_Snapshot;

        public event EventHandler Changed;

        /// <summary>
        /// keyName is the full name of the key, hive first, as RegistryKey.Name gives it, e.g.
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\Intel\XTUservice".
        /// </summary>
        public void StartMonitor(string keyName)
        {
            lock (m_Lock)
            {
                // Releasing the old timer and key first means a repeated StartMonitor never leaves
                // two timers polling.
                StopMonitor();
                m_Key = OpenKey(keyName);
                if (m_Key == null)
                {
                    throw new ArgumentException("Registry key not found: " + keyName, "keyName");
                }
                m_Snapshot = Snapshot(m_Key);
                m_Timer = new Timer(Poll, null, POLL_INTERVAL_MS, POLL_INTERVAL_MS);
            }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                StopMonitor();
            }
        }

        private void StopMonitor()
        {
            if (m_Timer != null)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }
            if (m_Key != null)
            {
                m_Key.Close();
                m_Key = null;
            }
        }

        private static RegistryKey OpenKey(string keyName)
        {
            RegistryKey[] hives = { Registry.LocalMachine, Registry.CurrentUser, Registry.ClassesRoot, Registry.Users, Registry.CurrentConfig };
            foreach (RegistryKey hive in hives)
            {
                // Matching the hive name plus a backslash opens the rest of the name under that
                // hive, e.g. "HKEY_CURRENT_USER\Software\X" opens "Software\X". A bare hive name,
                // an unknown hive or a missing subkey all reach the ArgumentException in
                // StartMonitor.
                if (keyName.StartsWith(hive.Name + @"\", StringComparison.OrdinalIgnoreCase))
                {
                    return hive.OpenSubKey(keyName.Substring(hive.Name.Length + 1));
                }
            }
            return null;
        }

        private static string Snapshot(RegistryKey key)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name);
                sb.Append(name).Append('=');
                // Appending an array directly would write only its type name and hide changes to
                // its items, so each item is written instead.
                if (value is Array)
                {
                    foreach (object item in (Array)value)
                    {
                        sb.Append(item).Append(',');
                    }
                }
                else
                {
                    sb.Append(value);
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }

        private void Poll(object state)
        {
            bool changed;
            lock (m_Lock)
            {
                // A tick already queued when StopMonitor ran finds the key cleared and does
                // nothing.
                if (m_Key == null)
                {
                    return;
                }
                string snapshot = Snapshot(m_Key);
                changed = snapshot != m_Snapshot;
                m_Snapshot = snapshot;
            }
            // Changed is raised outside the lock, so a slow handler does not block StartMonitor or
            // Dispose on other threads.
            EventHandler handler = Changed;
            if (changed && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
