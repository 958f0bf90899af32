/*
 * Contract that supplies a knob's configuration by ID, plus an Init step.
 */
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
	public interface IKnobConfigurator
	{
		void Init();

		KnobConfiguration GetConfiguration(KnobID id);
	}
}
