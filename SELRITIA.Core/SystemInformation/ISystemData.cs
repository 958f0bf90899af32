using System.Collections.Generic;

namespace Intel.SELRITIA.SystemInformation
{
    /// <summary>
    /// Provides a common interface for system data
    /// </summary>
    interface ISystemData
    {
        /// <summary>
        /// Gets the initialization state of the instance
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// Initializes this object using system data from a dictionary of strings
        /// </summary>
        /// <param name="systemDataDictionary">Dictionary of system data</param>
        /// <returns>True if the operation succeeded, otherwise false</returns>
        bool Initialize(Dictionary<string, string> systemDataDictionary);
    }
}
