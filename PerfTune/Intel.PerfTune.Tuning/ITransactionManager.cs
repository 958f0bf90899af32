/*
 * Declares two contracts: one with Init and Shutdown calls, and one extending ITuning and
 * IAutoTuning with proposal, activation, reboot and discard operations.
 */
using Intel.PerfTune.RemotingBoundary2;
using System.Collections.Generic;

namespace Intel.PerfTune.Tuning
{
    public interface ITransactionManager
    {
        void Init();

        void Shutdown();
    }

    public interface ITuningInternal : ITuning, IAutoTuning
    {
        bool Propose(IDictionary<KnobID, ValueID> proposal, out IState result);

        /// <summary>
        /// Overload taking a profile instead of a knob-to-value map.
        /// </summary>
        bool Propose(IProfile proposal, out IState result);

        void Activate();

        void Reboot();

        void Discard(out IState result);
    }
}
