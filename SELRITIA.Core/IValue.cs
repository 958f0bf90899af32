using System.Collections.Generic;

namespace Intel.SELRITIA
{
    /// <summary>
    /// Interface value for monitoring and performance tuning value objects.
    /// (Typically Performance Counters and Monitoring Channels)
    /// </summary>
    public interface IValue
    {
        /// <summary>
        /// Identifies this value
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Metadata describing this value
        /// </summary>
        IDictionary<string, string> Metadata { get; }

        /// <summary>
        /// Identifies the value of this value.
        /// </summary>
        decimal Value { get; }
    }
}
