/*
 * A voltage specification identified by an ID and described by string metadata.
 */
using System.Collections.Generic;

namespace Intel.SELRITIA.Tuning
{
    public interface IVoltageSpecification
    {
        string ID { get; }
        IDictionary<string, string> Metadata { get; }
    }
}
