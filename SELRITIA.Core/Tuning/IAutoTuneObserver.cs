using System;
using Intel.SELRITIA;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// This interface is provided for classes that wish to receive AutoTune updates.
    /// </summary>
    public interface IAutoTuneObserver
    {
        /// <summary>
        /// Called with the observable that sent the update and the status at that moment.
        /// </summary>
        void Notify(IObservable o, IAutoTuneStatus autoTuneStatus);
    }
}
