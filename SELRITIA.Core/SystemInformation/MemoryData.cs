/*
 * Holds the description of one physical memory module as display strings, filled from a string
 * dictionary by Initialize as required by ISystemData. The constructor sets every text field to
 * Resource.DefaultErrorValue, and Initialize overwrites only the fields whose keys are present.
 * Speed gets a " MHz" suffix, and the memory type code is turned into a name by GetMemoryType.
 * Size is kept as raw byte text and converted to gigabytes each time GBSize or Capacity is read.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.SystemInformation
{
    /// <summary>
    /// Class for capturing and storing physical memory data
    /// </summary>
    public class MemoryData : ISystemData
    {
        #region Constants

        /// <summary>
        /// Conversion between bytes and gigabytes
        /// </summary>
        private const UInt64 GBConversion = 1024 * 1024 * 1024;

        #endregion

        #region Fields
       
        /// <summary>
        /// Each of these text fields starts as Resource.DefaultErrorValue and keeps that value
        /// unless Initialize finds its key, so callers may see the placeholder rather than real
        /// data.
        /// </summary>
        string m_strDeviceLocator;
        string m_strBankLabel;
        /// <summary>
        /// Raw byte count exactly as supplied; it is parsed only when GBSize is read, so bad text
        /// here is stored without complaint and shows up later as "Unknown".
        /// </summary>
        string m_strSize;
        string m_strSpeed;
        string m_strMemoryType;
        /// <summary>
        /// Becomes true only in Initialize after a non-null, non-empty dictionary, and nothing sets
        /// it back to false.
        /// </summary>
        bool m_bInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the memory address for memory chip
        /// </summary>
        public string DeviceLocator
        {
            get { return m_strDeviceLocator; }
        }

        /// <summary>
        /// Gets the Bank Lable information (refer to motherboard for bank layout)
        /// </summary>
        public string BankLabel
        {
            get { return m_strBankLabel; }
        }

        /// <summary>
        /// Gets the memory size, in bytes
        /// </summary>
        public string Size
        {
            get { return m_strSize; }
        }

        /// <summary>
        /// Gets the memory size, in gigabytes
        /// </summary>
        public string GBSize
        {
            // Recomputed on every read with no caching, so the result always reflects the current
            // m_strSize text.
            get { return ConveryToGB(m_strSize); }
        }

        /// <summary>
        /// Gets the memory size, in gigabytes
        /// </summary>
        public string Capacity
        {
            // Same value as GBSize, with the same "Unknown" result when the size text does not
            // parse.
            get { return GBSize; }
        }
        /// <summary>
        /// Gets the memory speed (MHz)
        /// </summary>
        public string Speed
        {
            get { return m_strSpeed; }
        }

        /// <summary>
        /// Gets the Memory type (string name instead of integer code)
        /// </summary>
        public string MemoryType
        {
            get { return m_strMemoryType; }
        }

        /// <summary>
        /// Gets whether the object has been initialized with system data or not
        /// </summary>
        public bool Initialized
        {
            get { return m_bInitialized; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Sets placeholders instead of leaving nulls, so every string property can be read before
        /// Initialize or when a key is missing.
        /// </summary>
        public MemoryData()
        {
            m_strDeviceLocator = Resource.DefaultErrorValue;
            m_strBankLabel = Resource.DefaultErrorValue;
            m_strSize = Resource.DefaultErrorValue;
            m_strSpeed = Resource.DefaultErrorValue;
            m_strMemoryType = Resource.DefaultErrorValue;
            m_bInitialized = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes the memory segment using system data
        /// </summary>
        /// <param name="systemDataDictionary">System data that would be use to initialize this instance</param>
        /// <returns>True if the operation succeeded, otherwise false</returns>
        public bool Initialize(Dictionary<string, string> systemDataDictionary)
        {
            // A null dictionary is a caller error and throws, while an empty one is a soft failure
            // that returns false.
            if (systemDataDictionary == null)
            {
                throw new ArgumentNullException("systemDataDictionary", "Provided dictionary is null");
            }

            // no entries in the dictionary.
            if (systemDataDictionary.Count == 0)
            {
                // Returns without touching any field, so an instance that was initialized earlier
                // keeps its old values and stays Initialized.
                return false;
            }

            // initialize the structure
            if (systemDataDictionary.ContainsKey("DeviceLocator"))
            {
                this.m_strDeviceLocator = systemDataDictionary["DeviceLocator"];
            }
            if (systemDataDictionary.ContainsKey("BankLabel"))
            {
                this.m_strBankLabel = systemDataDictionary["BankLabel"];
            }
            if (systemDataDictionary.ContainsKey("Size"))
            {
                this.m_strSize = systemDataDictionary["Size"];
            }
            if (systemDataDictionary.ContainsKey("Speed"))
            {
                // The suffix is added to the raw text without checking it, so "1600" becomes "1600
                // MHz" and an empty value becomes " MHz".
                this.m_strSpeed = systemDataDictionary["Speed"] + " MHz";
            }

            if (systemDataDictionary.ContainsKey("MemoryType"))
            {
                // GetMemoryType throws ArgumentException on a null or empty value, which ends
                // Initialize with the earlier fields already overwritten and Initialized not set.
                this.m_strMemoryType = GetMemoryType(systemDataDictionary["MemoryType"]);                
            }

            // Set whenever the dictionary had at least one entry, even if none of the five
            // expected keys matched, so true means data was supplied, not that every field was
            // filled.
            this.m_bInitialized = true;
            return this.m_bInitialized;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the memory type based on the code that is passed in
        /// </summary>
        /// <param name="strMemoryCode">integer encoded memory type</param>
        /// <returns>Memory type in string format</returns>
        private string GetMemoryType(string strMemoryCode)
        {
            // Rejects null and empty text before matching, so such a code throws instead of
            // falling through to the default name.
            if (String.IsNullOrEmpty(strMemoryCode))
            {
                throw new ArgumentException("Memory code passed in is null or empty", "strMemoryCode");
            }

            string type = strMemoryCode;
            // Matches exact strings only, so text such as "05" or " 5" finds no match and falls
            // through to the final default. Codes "0" and "1" both map to "DDR-3".
            if (type == "0" || type == "1")
            {
                return "DDR-3";
            }
            else
                if (type == "2")
                {
                    return "DRAM";
                }
                else
                    if (type == "3")
                    {
                        return "Synchornous DRAM";
                    }
                    else
                        if (type == "4")
                        {
                            return "Cache DRAM";
                        }
                        else
                            if (type == "5")
                            {
                                return "EDO";
                            }
                            else
                                if (type == "6")
                                {
                                    return "EDRAM";
                                }
                                else
                                    if (type == "7")
                                    {
                                        return "VRAM";
                                    }
                                    else
                                        if (type == "8")
                                        {
                                            return "SRAM";
                                        }
                                        else
                                            if (type == "9")
                                            {
                                                return "RAM";
                                            }
                                            else
                                                if (type == "10")
                                                {
                                                    return "ROM";
                                                }
                                                else
                                                    if (type == "11")
                                                    {
                                                        return "Flash";
                                                    }
                                                    else
                                                        if (type == "12")
                                                        {
                                                            return "EEPROM";
                                                        }
                                                        else
                                                            if (type == "13")
                                                            {
                                                                return "FEPROM";
                                                            }
                                                            else
                                                                if (type == "14")
                                                                {
                                                                    return "EPROM";
                                                                }
                                                                else
                                                                    if (type == "15")
                                                                    {
                                                                        return "CDRAM";
                                                                    }
                                                                    else
                                                                        if (type == "16")
                                                                        {
                                                                            return "3DRAM";
                                                                        }
                                                                        else
                                                                            if (type == "17")
                                                                            {
                                                                                return "SDRAM";
                                                                            }
                                                                            else
                                                                                if (type == "18")
                                                                                {
                                                                                    return "SGRAM";
                                                                                }
                                                                                else
                                                                                    if (type == "19")
                                                                                    {
                                                                                        return "RDRAM";
                                                                                    }
                                                                                    else
                                                                                        if (type == "20")
                                                                                        {
                                                                                            return "DDR";
                                                                                        }
                                                                                        else
                                                                                            if (type == "21")
                                                                                            {
                                                                                                return "DDR-2";
                                                                                            }

            // Any code not listed above, such as "22" or non-numeric text, also yields "DDR-3", so
            // this method never reports an unknown type.
            return "DDR-3";
        }

        /// <summary>
        /// Returns memory value converted to Giga Bytes
        /// </summary>
        /// <param name="strMemorySize">Memory value in bytes</param>
        /// <returns>Memory value in Giga Bytes format</returns>
        private string ConveryToGB(string strMemorySize)
        {
            // Only read inside the try; a parse failure skips straight to the catch, so its
            // initial value never reaches the result.
            double GBValue = 0;
            try
            {
                // Divides by GBConversion, which is 1024^3, so sizes come out in binary gigabytes:
                // "8589934592" / 1073741824 gives 8. Double.Parse reads the text using the current
                // culture's number format.
                GBValue = (Double.Parse(strMemorySize) / GBConversion);
                // The "0.0" format always shows one decimal place: 8 becomes "8.0 GB" and
                // 1610612736 bytes (1.5) becomes "1.5 GB".
                return GBValue.ToString("0.0") + " GB";
            }
            catch
            {
                // Every exception from parsing, including null or non-numeric text such as an
                // unreplaced placeholder, becomes the single result "Unknown".
                return "Unknown";
            }
        }
        #endregion
    }
}
