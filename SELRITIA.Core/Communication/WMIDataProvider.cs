/*
 * Collects hardware and operating-system details from WMI, mostly as string dictionaries keyed by
 * WMI property name. QueryObjects runs a SELECT * over one class and copies each object's
 * properties raw. Query turns those properties into trimmed strings, and QueryFirst keeps the
 * first object or an empty dictionary. The BIOS data gains a ROM size parsed from the raw SMBIOS
 * tables, memory modules gain a Size copied from Capacity, and memory totals are turned from
 * kilobytes into gigabytes. The processor count comes from the registry or from the runtime,
 * depending on the method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;

namespace Intel.SELRITIA.Communication
{
    /// <summary>
    /// Reads the system information from WMI (root\CIMV2). Each dictionary holds the properties of
    /// the WMI object by their WMI names.
    /// </summary>
    public class WMIDataProvider : IDataProvider
    {
        #region Constants

        /// <summary>
        /// Kilobytes in a gigabyte (WMI gives memory sizes in kilobytes).
        /// </summary>
        private const double KBToGB = 1024 * 1024;

        #endregion

        #region IDataProvider Members

        public Dictionary<string, string> GetBIOSData()
        {
            // QueryFirst returns an empty dictionary when there is no BIOS object, so the ROM size
            // can still be added below.
            Dictionary<string, string> biosData = QueryFirst("root\\CIMV2", "Win32_BIOS");
            // The ROM size is in the SMBIOS BIOS structure (type 0): 64 KB times (byte 9 + 1).
            foreach (Dictionary<string, object> table in QueryObjects("root\\WMI", "MSSMBios_RawSMBiosTables"))
            {
                byte[] data = (byte[])table["SMBiosData"];
                int i = 0;
                // Each structure starts with a type byte and a length byte; this test keeps byte 9
                // of the current structure inside the array.
                while (i + 9 < data.Length)
                {
                    if (data[i] == 0)
                    {
                        // Type 0 is the BIOS structure, e.g. byte 9 = 15 gives 64 × 16 = 1024 KB.
                        // When no type 0 structure is found, the key is never added.
                        biosData["BIOSROMSize"] = (64 * (data[i + 9] + 1)) + " KB";
                        break;
                    }
                    // Skip the formatted area, then the strings up to the double zero.
                    i += data[i + 1];
                    // The strings end with two zero bytes; the scan stops there or at the end of
                    // the data.
                    while (i + 1 < data.Length && (data[i] != 0 || data[i + 1] != 0))
                    {
                        i++;
                    }
                    // Steps past the two zero bytes onto the next structure's type byte.
                    i += 2;
                }
            }
            return biosData;
        }

        public Dictionary<string, string> GetBoardData()
        {
            return QueryFirst("root\\CIMV2", "Win32_BaseBoard");
        }

        public ArrayList GetHardDiskData()
        {
            return new ArrayList(Query("root\\CIMV2", "Win32_DiskDrive"));
        }

        /// <summary>
        /// One dictionary per memory module, its size in bytes under "Size".
        /// </summary>
        public ArrayList GetMemoryData()
        {
            List<Dictionary<string, string>> modules = Query("root\\CIMV2", "Win32_PhysicalMemory");
            foreach (Dictionary<string, string> module in modules)
            {
                // Win32_PhysicalMemory reports Capacity in bytes; the value is copied under the
                // name Size, which callers read.
                module["Size"] = module["Capacity"];
            }
            return new ArrayList(modules);
        }

        /// <summary>
        /// Free physical memory, in gigabytes.
        /// </summary>
        public double GetAvailableMemory()
        {
            // FreePhysicalMemory is in kilobytes: 4194304 KB / 1048576 = 4.0 GB. If the property
            // is missing, the lookup throws KeyNotFoundException.
            return Convert.ToDouble(QueryFirst("root\\CIMV2", "Win32_OperatingSystem")["FreePhysicalMemory"]) / KBToGB;
        }

        public Dictionary<string, string> GetOperatingSystemData()
        {
            return QueryFirst("root\\CIMV2", "Win32_OperatingSystem");
        }

        public Dictionary<string, string> GetProcessorData()
        {
            return QueryFirst("root\\CIMV2", "Win32_Processor");
        }

        /// <summary>
        /// The processors the registry lists.
        /// </summary>
        public int GetProcessorCount()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor"))
            {
                // A missing key gives 0; otherwise each subkey counts as one processor.
                return key == null ? 0 : key.SubKeyCount;
            }
        }

        /// <summary>
        /// The logical processors of this machine.
        /// </summary>
        public int GetProcessorCountEx()
        {
            return Environment.ProcessorCount;
        }

        public String GetCurrentClockSpeed()
        {
            // Reads from the first Win32_Processor object; if none was returned, the lookup on the
            // empty dictionary throws KeyNotFoundException.
            return GetProcessorData()["CurrentClockSpeed"];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Physical memory in use, in gigabytes.
        /// </summary>
        public static double GetUsedMemory()
        {
            Dictionary<string, string> os = QueryFirst("root\\CIMV2", "Win32_OperatingSystem");
            // Used memory is total visible minus free, both in kilobytes: 8388608 − 3145728 =
            // 5242880 KB, which is 5.0 GB.
            return (Convert.ToDouble(os["TotalVisibleMemorySize"]) - Convert.ToDouble(os["FreePhysicalMemory"])) / KBToGB;
        }

        #endregion

        #region Private Methods

        private static List<Dictionary<string, object>> QueryObjects(string scope, string wmiClass)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            // The searcher is disposed once the results are copied into plain dictionaries, so
            // callers hold no WMI objects.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, "SELECT * FROM " + wmiClass))
            {
                foreach (ManagementBaseObject managementObject in searcher.Get())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    foreach (PropertyData property in managementObject.Properties)
                    {
                        // Values stay as WMI returned them, e.g. the SMBIOS table stays a byte
                        // array.
                        row[property.Name] = property.Value;
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static List<Dictionary<string, string>> Query(string scope, string wmiClass)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            foreach (Dictionary<string, object> row in QueryObjects(scope, wmiClass))
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (KeyValuePair<string, object> property in row)
                {
                    // Null properties become empty strings and all other values are trimmed, so
                    // each property's key is always present.
                    values[property.Key] = property.Value == null ? string.Empty : property.Value.ToString().Trim();
                }
                rows.Add(values);
            }
            return rows;
        }

        private static Dictionary<string, string> QueryFirst(string scope, string wmiClass)
        {
            List<Dictionary<string, string>> rows = Query(scope, wmiClass);
            // Only the first object counts; on a machine with two Win32_Processor objects, the
            // second is ignored.
            return rows.Count > 0 ? rows[0] : new Dictionary<string, string>();
        }

        #endregion
    }
}
