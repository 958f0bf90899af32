/*
 * Wraps a voltage specification from the RemotingBoundary2 layer as this library's
 * IVoltageSpecification, with values fixed at construction.
 */
using System.Collections.Generic;
using Intel.SELRITIA.Tuning;

namespace Intel.SELRITIA.Tuning
{
    class VoltageSpecification : IVoltageSpecification
    {
        public VoltageSpecification(Intel.PerfTune.RemotingBoundary2.IVoltageSpecification voltageSpec)
        {
            ID = voltageSpec.ID.ToString();
            // Copying into a new Dictionary keeps later changes to the source's metadata from
            // showing here; a null source dictionary throws ArgumentNullException.
            this.Metadata = new Dictionary<string, string>(voltageSpec.Metadata);
        }
        public string ID
        {
            get;
            private set;
        }

        public System.Collections.Generic.IDictionary<string, string> Metadata
        {
            get;
            private set;
        }
    }
}
