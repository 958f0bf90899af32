/*
 * Declares Orderer, a callback that works on a State passed by reference.
 */
namespace Intel.PerfTune.Knobs
{
	using RB=Intel.PerfTune.RemotingBoundary2;

	public delegate void Orderer(ref RB.State state);
}
