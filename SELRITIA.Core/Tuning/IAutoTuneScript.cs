/*
 * An auto-tune script with its ID, its metadata, and the tuning times and voltage specifications
 * it lists.
 */
using System.Collections.Generic;
namespace Intel.SELRITIA.Tuning
{
    public interface IAutoTuneScript
    {
        string ID { get; }
        IDictionary<string, string> Metadata { get; }

        IList<ITuningTime> TuningTimeList { get;  }

        IList<IVoltageSpecification> VoltageSpecificationList { get;  }
    }

}
