using System;

namespace Intel.SELRITIA.Enumerations
{
    /// <summary>
    /// Indicates which stress tests are selected.
    /// </summary>
    [Flags]
    public enum StressTestTypes
    {
        /// <summary>
        /// No stress test.
        /// </summary>
        None = 0,

        /// <summary>
        /// Memory stress test.
        /// </summary>
        Memory = 1,

        /// <summary>
        /// Processor stress test.
        /// </summary>
        Processor = 2,

        /// <summary>
        /// All stress tests.
        /// </summary>
        All = 3,
    }
}
