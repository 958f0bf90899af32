using System;
using System.Globalization;
using Microsoft.Win32;

namespace Intel.Utilities
{
    /// <summary>
    /// Records how far the service launch has come under the service's registry key: the time the
    /// launch began, the number of steps passed since, and the time of the last step.
    /// </summary>
    public static class XtuServiceLaunchProgress
    {
        private const string REGISTRY_ENTRY_PATH = @"SOFTWARE\Intel\XTUservice";
        private const string VALUE_START = "LaunchStarted";
        private const string VALUE_STEP = "LaunchStep";
        private const string VALUE_UPDATE = "LaunchUpdated";

        private static readonly object m_Lock = new object();

        /// <summary>
        /// starting = true begins a new launch at step 0; false records one more step.
        /// </summary>
        public static void UpdateProgressInfo(bool starting)
        {
            lock (m_Lock)
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(REGISTRY_ENTRY_PATH))
                    {
                        string now = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                        int step = starting ? 0 : (int)key.GetValue(VALUE_STEP, 0) + 1;
                        if (starting)
                        {
                            key.SetValue(VALUE_START, now);
                        }
                        key.SetValue(VALUE_STEP, step, RegistryValueKind.DWord);
                        key.SetValue(VALUE_UPDATE, now);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, "Unable to record the launch progress.", ex);
                }
            }
        }

        /// <summary>
        /// Removes the launch record once the launch is over.
        /// </summary>
        public static void ClearProgressInfo()
        {
            lock (m_Lock)
            {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_ENTRY_PATH, true))
                    {
                        if (key != null)
                        {
                            key.DeleteValue(VALUE_START, false);
                            key.DeleteValue(VALUE_STEP, false);
                            key.DeleteValue(VALUE_UPDATE, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, "Unable to clear the launch progress.", ex);
                }
            }
        }
    }
}
