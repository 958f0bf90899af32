using System;
using System.Collections.Generic;
using System.Collections;

namespace Intel.SELRITIA.Communication
{
    /// <summary>
    /// Provides the System Info.
    /// Interface for core methods that need to be implemented to return System Info.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// Get System BIOS Info
        /// </summary>
        /// <returns name="SystemInfoDictionary">Bios Data</returns>
        Dictionary<string, string> GetBIOSData();


        /// <summary>
        /// Get Motherboard Info
        /// </summary>
        /// <returns name="BoardInfoDictionary">Board Data</returns>
        Dictionary<string, string> GetBoardData();


        /// <summary>
        /// Get Hard Disk Info
        /// </summary>
        /// <returns name="DiskList">Drive Data</returns>
        ArrayList GetHardDiskData();


        /// <summary>
        /// Gets Memory Info
        /// </summary>
        /// <returns name="RamInfoList">Memory Data</returns>
        ArrayList GetMemoryData();


        /// <summary>
        /// Gets available RAM
        /// </summary>
        /// <returns name="TotalAvailableRAMSize">Available RAM</returns>
        double GetAvailableMemory();


        /// <summary>
        /// Gets Operating System Info
        /// </summary>
        /// <returns name="OSInfoDictionary">Operating System Data</returns>
        Dictionary<string, string> GetOperatingSystemData();


        /// <summary>
        /// Gets Processor Info
        /// </summary>
        /// <returns>ProcessorInfoDictionary</returns>
        Dictionary<string, string> GetProcessorData();


        /// <summary>
        /// Gets Processor count
        /// </summary>
        /// <returns name="RegistryProcessorCount">Processor Count</returns>
        int GetProcessorCount();


        /// <summary>
        /// Gets Processor count

        /// </summary>
        /// <returns name="ProcessorCount">Processor Count</returns>
        int GetProcessorCountEx();
        
        /// <summary>
        /// Gets current clock speed
        /// </summary>
        /// <returns name="clockSpeed">Clock Speed</returns>
        String GetCurrentClockSpeed(); 

    }
}
