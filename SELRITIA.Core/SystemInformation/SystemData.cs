/*
 * Holds a machine's system information for display after reading it once from an IDataProvider.
 * Initialize fills the static fields under a lock and wraps each provider call in Read, so a
 * failing part is logged and replaced by an empty result while the rest still load. Initialized
 * turns true only after every part has been tried. The properties read the stored dictionaries by
 * property name and return the default error text for a missing key. They also convert memory and
 * disk sizes from kilobytes or bytes to gigabytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Intel.SELRITIA.Communication;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.SystemInformation
{
    /// <summary>
    /// The system information read once from an IDataProvider and kept for the windows that show
    /// it. A part the provider cannot read is logged and shows the default error value.
    /// </summary>
    public static class SystemData
    {
        #region Constants

        /// <summary>
        /// Bytes in a gigabyte: 1073741824.
        /// </summary>
        private const double GBConversion = 1024 * 1024 * 1024;

        #endregion

        #region Fields

        private static readonly object m_Lock = new object();
        private static Dictionary<string, string> m_BIOSData = new Dictionary<string, string>();
        private static Dictionary<string, string> m_BoardData = new Dictionary<string, string>();
        private static Dictionary<string, string> m_OperatingSystemData = new Dictionary<string, string>();
        private static Dictionary<string, string> m_ProcessorData = new Dictionary<string, string>();
        private static ArrayList m_HardDiskData = new ArrayList();
        private static List<MemoryData> m_MemoryDataList = new List<MemoryData>();
        private static int m_ProcessorCount;
        /// <summary>
        /// Set by Initialize and never cleared. Until then, every field holds its empty starting
        /// value.
        /// </summary>
        private static bool m_bInitialized;

        #endregion

        #region Properties

        public static bool Initialized
        {
            get { return m_bInitialized; }
        }

        public static string BoardName
        {
            get { return Value(m_BoardData, "Product"); }
        }

        public static string BoardVersion
        {
            get { return Value(m_BoardData, "Version"); }
        }

        public static string BIOSVersion
        {
            get { return Value(m_BIOSData, "SMBIOSBIOSVersion"); }
        }

        public static string BIOSROMSize
        {
            get { return Value(m_BIOSData, "BIOSROMSize"); }
        }

        public static string BIOSManufacturerName
        {
            get { return Value(m_BIOSData, "Manufacturer"); }
        }

        public static string BIOSReleaseDate
        {
            get { return Value(m_BIOSData, "ReleaseDate"); }
        }

        public static string OperatingSystemDescription
        {
            get { return Value(m_OperatingSystemData, "Caption"); }
        }

        public static string OperatingSystemBuildNumber
        {
            get { return Value(m_OperatingSystemData, "BuildNumber"); }
        }

        public static string ProcessorName
        {
            get { return Value(m_ProcessorData, "Name"); }
        }

        public static string ProcessorL2CacheSize
        {
            get { return Value(m_ProcessorData, "L2CacheSize") + " KB"; }
        }

        /// <summary>
        /// Empty when the provider gave no stepping.
        /// </summary>
        public static string ProcessorStepping
        {
            get { return m_ProcessorData.ContainsKey("Stepping") ? m_ProcessorData["Stepping"] : string.Empty; }
        }

        public static int ProcessorCount
        {
            get { return m_ProcessorCount; }
        }

        /// <summary>
        /// Physical memory in gigabytes; throws when the provider gave none.
        /// </summary>
        public static double SystemMemory
        {
            // TotalVisibleMemorySize is in kilobytes, so multiplying by 1024 gives bytes. For
            // example, 16658576 KB is about 15.887 GB and rounds to 15.9.
            get { return Math.Round(Convert.ToDouble(m_OperatingSystemData["TotalVisibleMemorySize"], CultureInfo.InvariantCulture) * 1024 / GBConversion, 1); }
        }

        public static string TotalHardDiskSize
        {
            get
            {
                double size = 0;
                // Each element must be a Dictionary<string, string>; disks without a Size, or with
                // an empty one, add nothing.
                foreach (Dictionary<string, string> disk in m_HardDiskData)
                {
                    if (disk.ContainsKey("Size") && !string.IsNullOrEmpty(disk["Size"]))
                    {
                        size += Convert.ToDouble(disk["Size"], CultureInfo.InvariantCulture);
                    }
                }
                // Sizes are summed in bytes, e.g. 500107862016 + 256060514304 gives 704.2 GB, and
                // no disks give 0.0 GB. The format uses the current culture's decimal separator.
                return (size / GBConversion).ToString("0.0") + " GB";
            }
        }

        public static string MemoryType
        {
            // Only the first module's type is shown. With no modules, the property gives the
            // default error text.
            get { return m_MemoryDataList.Count > 0 ? m_MemoryDataList[0].MemoryType : Resource.DefaultErrorValue; }
        }

        public static List<MemoryData> MemoryDataList
        {
            // Returns the stored list itself. Initialize replaces it with a new list, so a
            // reference taken earlier keeps the old modules.
            get { return m_MemoryDataList; }
        }

        #endregion

        #region Public Methods

        public static void Initialize(IDataProvider dataProvider)
        {
            lock (m_Lock)
            {
                // The logical processor count from the provider, or 0 if the call fails.
                m_ProcessorCount = Read(dataProvider.GetProcessorCountEx, 0);
                m_BoardData = Read(dataProvider.GetBoardData, new Dictionary<string, string>());
                m_BIOSData = Read(dataProvider.GetBIOSData, new Dictionary<string, string>());
                m_OperatingSystemData = Read(dataProvider.GetOperatingSystemData, new Dictionary<string, string>());
                m_ProcessorData = Read(dataProvider.GetProcessorData, new Dictionary<string, string>());
                m_HardDiskData = Read(dataProvider.GetHardDiskData, new ArrayList());

                List<MemoryData> memoryDataList = new List<MemoryData>();
                // Every element of the module list must be a Dictionary<string, string>. The cast
                // happens outside Read, so another element type throws from Initialize itself.
                foreach (Dictionary<string, string> module in Read(dataProvider.GetMemoryData, new ArrayList()))
                {
                    MemoryData memoryData = new MemoryData();
                    memoryData.Initialize(module);
                    memoryDataList.Add(memoryData);
                }
                // The list is filled locally and assigned whole, so the field never holds a partly
                // built list.
                m_MemoryDataList = memoryDataList;
                m_bInitialized = true;
            }
        }

        #endregion

        #region Private Methods

        private static T Read<T>(Func<T> read, T unavailable)
        {
            try
            {
                return read();
            }
            catch (Exception ex)
            {
                // Any exception, not only a WMI one, is logged as a warning and replaced by the
                // fallback value.
                LoggingManager.Post(AlertType.Warning, "System data not available", ex);
                return unavailable;
            }
        }

        private static string Value(Dictionary<string, string> data, string key)
        {
            // Only a missing key gives the error text; a key present with an empty value returns
            // the empty string.
            return data.ContainsKey(key) ? data[key] : Resource.DefaultErrorValue;
        }

        #endregion
    }
}
