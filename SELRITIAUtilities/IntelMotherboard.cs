/*
 * Identifies the board the process runs on and decides whether it is supported. The static
 * constructor reads the baseboard product name once through a WMI query, and the properties
 * compare it, ignoring case, with product codes from application settings.
 * IsSupportedExtremeSeries first consults a registry switch through IsValidationBypassed and, only
 * when that is off, matches against a list of codes built once from the settings' per-board
 * support flags.
 */
namespace Intel.SELRITIA.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Management;
	using Intel.SELRITIA.Preferences;
    using Microsoft.Win32;

    public static class IntelMotherboard
    {
        /// <summary>
        /// Registry value name, under the settings' preference path, holding the text Enabled or
        /// Disabled for the bypass switch.
        /// </summary>
        internal const string ValidationBypassKey = "BypassMotherboardCheck";
        /// <summary>
        /// Set once by the static constructor and left empty when the query returns no board.
        /// </summary>
        private static string m_MotherboardName;
        /// <summary>
        /// Null until IsSupportedExtremeSeries first runs; after that the list is reused, so later
        /// changes to the support flags are not picked up.
        /// </summary>
        private static List<string> m_SupportedMotherboards;

        static IntelMotherboard()
        {
            m_MotherboardName = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard"))
            using (ManagementObjectCollection results = searcher.Get())
            {
                // If the query returns several boards, each pass overwrites the name, so the last
                // one's Product wins.
                foreach (ManagementObject queryObj in results)
                {
                    using (queryObj)
                    {
                        m_MotherboardName = Convert.ToString(queryObj["Product"]);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if current platform is symmetry/KingsBerg
        /// </summary>
        public static bool IsKingsberg
        {
            get
            {
                if (0 == string.Compare(m_MotherboardName, Settings.Default.Global_KingsbergProductCode, true))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Checks if current platform is symbiosis/Sharpsberg
        /// </summary>
        public static bool IsSharpsberg
        {
            get
            {
                if (0 == string.Compare(m_MotherboardName, Settings.Default.Global_SharpsbergProductCode, true))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Checks if the platform running SELRITIA is supported.
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportedExtremeSeries
        {
            get
            {
                try   
                {
                    // The bypass is checked before everything else, so with the switch on the
                    // machine reports supported whatever its board.
                    if (IsValidationBypassed)
                    {
                        return true;
                    }

                    if (m_SupportedMotherboards == null)
                    {
                        m_SupportedMotherboards = new List<string>();
                        // Each true flag adds its board's codes, two for this flag and one for
                        // each of the others; with every flag off the list stays empty and nothing
                        // can match.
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

                    foreach (string motherboard in m_SupportedMotherboards)
                    {
                        if (0 == String.Compare(m_MotherboardName, motherboard, true))
                        {
                            return true;
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // Reached when no code matches, and also when reading settings or the registry
                // throws, since the empty catch swallows the error.
                return false;
             }
        }

        /// <summary>
        /// Indicates whether or not the product SKU identification checking is bypassed.
        /// </summary>
        public static bool IsValidationBypassed
        {
            get
            {
                string strVal = String.Empty;
                try
                {
                    // GetValue returns the Disabled default when the value is missing but null
                    // when the key itself is missing; ToString on null then throws, the catch
                    // leaves strVal empty, and the property reports false.
                    strVal = Registry.GetValue(Settings.Default.FullPrefRegistryPath, ValidationBypassKey, "Disabled").ToString();
                }
                catch {}
                // Only the text Enabled, in any letter case, turns the bypass on; every other
                // stored value counts as off.
                if (0 != String.Compare(strVal, "Enabled", true))
                {
                    return false;
                }

                return true;
            }

            internal set
            {
                string strVal = value ? "Enabled" : "Disabled";
                // Unlike the getter, a failed registry write here is not caught and reaches the
                // caller.
                Registry.SetValue(Settings.Default.FullPrefRegistryPath, ValidationBypassKey, strVal);
            }
        }
    }
}
