namespace Intel.SELRITIA.Preferences
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Microsoft.Win32;

    public enum TemperatureUnit
    {
        Celsius,
        Fahrenheit
    }

    /// <summary>
    /// The user's preferences, kept as values under Settings.FullPrefRegistryPath. A change is
    /// held in memory until SavePreferences writes it; Reset goes back to what is stored and
    /// RestorePreferences to the defaults.
    /// </summary>
    public static class Preferences
    {
        #region Fields

        private static readonly object m_Lock = new object();

        /// <summary>
        /// Value name and default of each preference.
        /// </summary>
        private static readonly Dictionary<string, string> m_Defaults = new Dictionary<string, string>
        {
            { "TemperatureUnit", TemperatureUnit.Celsius.ToString() },
            { "WarningsEnabled", bool.TrueString },
            { "SurveyNotificationsEnabled", bool.TrueString },
            { "UpgradeNotificationsEnabled", bool.TrueString },
            { "ProxyEnabled", bool.FalseString },
            { "ProxyUrl", string.Empty },
            { "PreviousSurveyVersion", "0" }
        };

        private static Dictionary<string, string> m_Stored;
        private static Dictionary<string, string> m_Current;

        #endregion

        static Preferences()
        {
            Reset();
        }

        #region Properties

        public static TemperatureUnit TemperatureUnit
        {
            get { return (TemperatureUnit)Enum.Parse(typeof(TemperatureUnit), Get("TemperatureUnit"), true); }
            set { Set("TemperatureUnit", value.ToString()); }
        }

        public static bool WarningsEnabled
        {
            get { return bool.Parse(Get("WarningsEnabled")); }
            set { Set("WarningsEnabled", value.ToString()); }
        }

        public static bool SurveyNotificationsEnabled
        {
            get { return bool.Parse(Get("SurveyNotificationsEnabled")); }
            set { Set("SurveyNotificationsEnabled", value.ToString()); }
        }

        public static bool UpgradeNotificationsEnabled
        {
            get { return bool.Parse(Get("UpgradeNotificationsEnabled")); }
            set { Set("UpgradeNotificationsEnabled", value.ToString()); }
        }

        public static bool ProxyEnabled
        {
            get { return bool.Parse(Get("ProxyEnabled")); }
            set { Set("ProxyEnabled", value.ToString()); }
        }

        public static string ProxyUrl
        {
            get { return Get("ProxyUrl"); }
            set { Set("ProxyUrl", value ?? string.Empty); }
        }

        public static double PreviousSurveyVersion
        {
            get { return double.Parse(Get("PreviousSurveyVersion"), CultureInfo.InvariantCulture); }
            set { Set("PreviousSurveyVersion", value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// The processor badge image an OEM names under the preferences key; empty when none.
        /// </summary>
        public static string ProcessorBadgeFileName
        {
            get { return GetRegistryValue("ProcessorBadgeFileName"); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the pending changes under the preferences key.
        /// </summary>
        public static void SavePreferences()
        {
            lock (m_Lock)
            {
                foreach (KeyValuePair<string, string> preference in m_Current)
                {
                    SetRegValue(preference.Key, preference.Value);
                }
                m_Stored = new Dictionary<string, string>(m_Current);
            }
        }

        /// <summary>
        /// Drops the pending changes: the preferences are read again from the registry.
        /// </summary>
        public static void Reset()
        {
            lock (m_Lock)
            {
                m_Stored = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> preference in m_Defaults)
                {
                    string value = GetRegistryValue(preference.Key);
                    m_Stored[preference.Key] = string.IsNullOrEmpty(value) ? preference.Value : value;
                }
                m_Current = new Dictionary<string, string>(m_Stored);
            }
        }

        /// <summary>
        /// Sets every preference back to its default (pending until saved).
        /// </summary>
        public static void RestorePreferences()
        {
            lock (m_Lock)
            {
                m_Current = new Dictionary<string, string>(m_Defaults);
            }
        }

        public static bool IsDirty()
        {
            lock (m_Lock)
            {
                foreach (KeyValuePair<string, string> preference in m_Current)
                {
                    if (m_Stored[preference.Key] != preference.Value)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads a string value under the preferences key; empty when it is not there.
        /// </summary>
        public static string GetRegistryValue(string name)
        {
            object value = Registry.GetValue(Settings.Default.FullPrefRegistryPath, name, string.Empty);
            return value == null ? string.Empty : value.ToString();
        }

        public static void SetRegValue(string name, string value)
        {
            Registry.SetValue(Settings.Default.FullPrefRegistryPath, name, value);
        }

        /// <summary>
        /// True when the SMBus driver library's COM class is registered on this machine.
        /// </summary>
        public static bool CheckSMBusDriver()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("SmbusAccessLib.SmbusControl\\CLSID"))
            {
                return key != null;
            }
        }

        #endregion

        #region Private Methods

        private static string Get(string name)
        {
            lock (m_Lock)
            {
                return m_Current[name];
            }
        }

        private static void Set(string name, string value)
        {
            lock (m_Lock)
            {
                m_Current[name] = value;
            }
        }

        #endregion
    }
}
