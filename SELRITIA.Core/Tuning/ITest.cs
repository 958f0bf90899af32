using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// A runnable test, with its configuration and the metadata that describes its parameters.
    /// </summary>
    public interface ITest
    {
        /// <summary>
        /// Test configuration settings.  These settings
        /// are passed to the test upon execution.  See
        /// the supplied metadata for test parameter types.
        /// </summary>
        IDictionary<String, String> Configuration { get; }

        /// <summary>
        /// Unique test ID that maps to this test.
        /// </summary>
        String ID { get; }

        /// <summary>
        /// metadata associated with this test.  This metadata
        /// is typically used to populate configuration/selection
        /// input on the front end.
        /// </summary>
        IDictionary<String, String> Metadata { get; }

    }
}
