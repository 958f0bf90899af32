/*
 * Reads the baseboard product name through WMI once, when the class is first used, and compares it
 * with product codes from the settings, ignoring case. IsSupportedExtremeSeries builds its list of
 * allowed codes from the per-board support flags on first use and caches it. IsValidationBypassed
 * reads and writes a registry value; when that value is 'Enabled', the support check returns true
 * whatever the board.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;

using Intel.SELRITIA.Preferences;

namespace Intel.SELRITIA.Utilities
{
    public static class IntelMotherboard
    {
        internal const string ValidationBypassKey = "BypassMotherboardCheck";
        /// <summary>
        /// Stays empty if WMI returns no baseboard. If it returns several, the last one's Product
        /// wins.
        /// </summary>
        private static string m_MotherboardName;
        /// <summary>
        /// Null until the first IsSupportedExtremeSeries call that gets past the bypass check.
        /// After that, changes to the support flags are not picked up.
        /// </summary>
        private static List<string> m_SupportedMotherboards;

        static IntelMotherboard()
        {
            m_MotherboardName = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard"))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementObject item in results)
                {
                    using (item)
                    {
                        // A null Product becomes an empty string, which matches no non-empty code.
                        m_MotherboardName = Convert.ToString(item["Product"]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns if the set motherboard name matches the Kingsberg product code
        /// </summary>
        static public bool IsKingsberg
        {
            get
            {
                return (0 == string.Compare(m_MotherboardName, Settings.Default.Global_KingsbergProductCode, true));
            }
        }

        /// <summary>
        /// Returns if the set motherboard name matches the Sharpsberg product code
        /// </summary>
        static public bool IsSharpsberg
        {
            get
            {
                return (0 == string.Compare(m_MotherboardName, Settings.Default.Global_SharpsbergProductCode, true));
            }
        }

        /// <summary>
        /// Returns if the set motherboard is a certified Extreme Series motherboard
        /// </summary>
        static public bool IsSupportedExtremeSeries
        {
            get
            {
                try
                {
                    // The bypass is checked on every call, before the cached list is used, so
                    // turning it on takes effect even after the list has been built.
                    if (IsValidationBypassed) return true;

                    // Initialize supported motherboards for the first time only
                    if (m_SupportedMotherboards == null)
                    {
                        m_SupportedMotherboards = new List<string>();
                        // Each enabled flag adds its codes. With every flag off the list is empty,
                        // and the check returns false unless bypassed.
                        if (Settings.Default.Global_IsBoneTrailSupported)
                        {
                            m_SupportedMotherboards.Add(Settings.Default.Global_BoneTrail2ProductCode);
                            m_SupportedMotherboards.Add(Settings.Default.Global_BoneTrailProductCode);
                        }
                        if (Settings.Default.Global_IsSkybergSupported)
                        {
                            m_SupportedMotherboards.Add(Settings.Default.Global_SkybergProductCode);
                        }
                        if (Settings.Default.Global_IsSmackoverSupported)
                        {
                            m_SupportedMotherboards.Add(Settings.Default.Global_SmackoverProductCode);
                        }
                        if (Settings.Default.Global_IsKingsbergSupported)
                        {
                            m_SupportedMotherboards.Add(Settings.Default.Global_KingsbergProductCode);
                        }
                        if (Settings.Default.Global_IsSharpsbergSupported)
                        {
                            m_SupportedMotherboards.Add(Settings.Default.Global_SharpsbergProductCode);
                        }
                    }
                    foreach (string board in m_SupportedMotherboards)
                    {
                        // The match is case-insensitive, so 'abc' matches 'ABC'.
                        if (0 == string.Compare(m_MotherboardName, board, true)) return true;
                    }
                }
                catch (Exception)
                {
                }
                // Any exception from the registry, settings or list building is swallowed and
                // reported as unsupported.
                return false;
            }
        }

        /// <summary>
        /// Returns true if bypass key was set. Returns false if key is missing or disabled.
        /// </summary>
        static public bool IsValidationBypassed
        {
            get
            {
                
                string regValue = string.Empty;
                try
                {
                    // A missing value yields the 'Disabled' default. A missing key makes GetValue
                    // return null, so ToString throws and the empty string stays, which also reads
                    // as not bypassed.
                    regValue = Registry.GetValue(Settings.Default.FullPrefRegistryPath, ValidationBypassKey, "Disabled").ToString();
                }
                catch
                {
                }
                return (0 == string.Compare(regValue, "Enabled", true));
            }
            // Writes 'Enabled' or 'Disabled' under the same registry path and value name the
            // getter reads, so the setting outlives the process.
            internal set
            {
                string regValue = value ? "Enabled" : "Disabled";
                Registry.SetValue(Settings.Default.FullPrefRegistryPath, ValidationBypassKey, regValue);
            }
        }
    }
}
