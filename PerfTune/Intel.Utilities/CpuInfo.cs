using System;

namespace Intel.Utilities
{
    public static class CpuInfo
    {
        /// <summary>
        /// The number of logical processors.
        /// </summary>
        public static int GetNumCpus()
        {
            return Environment.ProcessorCount;
        }
    }
}
