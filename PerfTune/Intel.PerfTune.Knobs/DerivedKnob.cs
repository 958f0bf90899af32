/*
 * Defines knobs whose values are computed from other knobs rather than set directly. Initialize
 * looks up the source knobs in the supplied dictionary, fills Boot, Default and Active from the
 * matching values of those sources, and marks the knob not settable. The resolver stored in
 * ResolveDependencies later recomputes Proposed from the sources' values in a State. Activate then
 * moves that proposal into Committed or Active. Validate and Propose throw, so a derived value
 * changes only by changing its sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Svr = Intel.PerfTune.ServerUtilities;

namespace Intel.PerfTune.Knobs
{
	/// <summary>
	/// Resolvers receive the State by reference and read other knobs' entries from it.
	/// </summary>
	public delegate void DependencyResolver(ref State state);

	public abstract class DerivedKnob : Knob
	{
		public DerivedKnob(KnobConfiguration config)
			: base(config)
		{
		}

		/// <summary>
		/// Returns false when the knob's source knobs cannot be found in the dictionary, leaving
		/// its values unset.
		/// </summary>
		public abstract bool Initialize(IDictionary<KnobID, Knob> knobs);

		public override bool Validate(ValueID value)
		{
			string msg = "DerivedKnob does not support Validate()";
			Logger.TraceError(msg);
			throw new NotSupportedException(msg);
		}

		public override void Propose(ValueID value)
		{
			string msg = "DerivedKnob does not support Propose()";
			Logger.TraceError(msg);
			throw new NotSupportedException(msg);
		}

		/// <summary>
		/// With commit the proposal becomes Committed and Active is left as it was; otherwise it
		/// becomes Active. Either way Proposed is cleared.
		/// </summary>
		public override void Activate(bool commit)
		{
			if (commit)
				Data.Committed = Data.Proposed;
			else
				Data.Active = Data.Proposed;

			Data.Proposed = null;
		}
	}

	public class SpeedKnob : DerivedKnob
	{
		private KnobID frequencyID;
		private KnobID ratioID;

		/// <summary>
		/// Expects exactly two factors, frequency first and ratio second; any other count leaves
		/// both IDs null, so Initialize returns false.
		/// </summary>
		public SpeedKnob(KnobConfiguration config, KnobID[] factors)
			: base(config)
		{
			if (factors.Count() == 2)
			{
				frequencyID = factors[0];
				ratioID = factors[1];
			}

			ResolveDependencies = new DependencyResolver(ResolveSpeed);
		}

		/// <summary>
		/// The speed is the product of the two Operand values as a decimal, e.g. 100 and 30 give
		/// 3000.
		/// </summary>
		private KnobValue CalculateSpeed(KnobValue frequency, KnobValue ratio)
		{
			KnobValue speed = new KnobValue(typeof(decimal), (frequency.Operand * ratio.Operand));
			UseFormattedDisplayString(ref speed);
			return speed;
		}

		public override bool Initialize(IDictionary<KnobID, Knob> knobs)
		{
			if (frequencyID == null || ratioID == null)
				return false;

			if (!knobs.ContainsKey(frequencyID) || !knobs.ContainsKey(ratioID))
				return false;

			Data.Boot = CalculateSpeed(knobs[frequencyID].Data.Boot, knobs[ratioID].Data.Boot);
			Data.Default = CalculateSpeed(knobs[frequencyID].Data.Default, knobs[ratioID].Data.Default);
			Data.Active = CalculateSpeed(knobs[frequencyID].Data.Active, knobs[ratioID].Data.Active);
			Data.Proposed = null;

			Data.Settable = false;
			return true;
		}

		/// <summary>
		/// Leaves Proposed untouched when neither source has a proposal. Otherwise each source
		/// contributes its proposal if present, else its active value: a proposed frequency of 133
		/// with an active ratio of 20 gives 2660.
		/// </summary>
		public void ResolveSpeed(ref State state)
		{
			if (state.Knobs[frequencyID].Proposed == null && state.Knobs[ratioID].Proposed == null)
				return;
			KnobValue frequency = state.Knobs[frequencyID].Proposed ?? state.Knobs[frequencyID].Active;
			KnobValue ratio = state.Knobs[ratioID].Proposed ?? state.Knobs[ratioID].Active;

			Data.Proposed = CalculateSpeed(frequency, ratio);
		}
	}

	public class PCIDerivedKnob : DerivedKnob
	{
		KnobID derivedFrom;
		/// <summary>
		/// Static IDs, shared by every instance, name the two possible source knobs.
		/// </summary>
		static KnobID hcfID = new KnobID("HostClockFrequency");
		static KnobID pcieID = new KnobID("PCIeFreq");
		float ratio;

		public PCIDerivedKnob(KnobConfiguration config)
			: base(config)
		{
			this.ResolveDependencies = new DependencyResolver(ResolveFrequency);
		}

		private KnobValue CalculateFrequency(KnobValue derivedFromFrequency)
		{
			// The frequency is the source's FloatValue times the platform ratio, e.g. 100 and 0.25
			// give 25.
			KnobValue frequency = new KnobValue(typeof(float), derivedFromFrequency.FloatValue * ratio);
			UseFormattedDisplayString(ref frequency);
			return frequency;
		}

		public override bool Initialize(IDictionary<KnobID, Knob> knobs)
		{
			// The platform's PCI source picks which knob to follow; any other source returns false
			// and leaves derivedFrom unset.
			var pd = IoC.Resolve<Svr.IPlatformDetails>();
			switch (pd.PCISource)
			{
				case Svr.PCIFrequencySource.HostClockFrequency:
					derivedFrom = hcfID;
					ratio = pd.PCIRatio;
					break;
				case Svr.PCIFrequencySource.PCIe:
					derivedFrom = pcieID;
					ratio = pd.PCIRatio;
					break;
				default:
					return false;
			}

			if (!knobs.ContainsKey(derivedFrom))
				return false;

			Data.Boot = CalculateFrequency(knobs[derivedFrom].Data.Boot);
			Data.Default = CalculateFrequency(knobs[derivedFrom].Data.Default);
			Data.Active = CalculateFrequency(knobs[derivedFrom].Data.Active);
			Data.Proposed = null;

			Data.Settable = false;
			return true;
		}

		/// <summary>
		/// Only the source's proposal is used; without one, Proposed keeps its previous value.
		/// </summary>
		public void ResolveFrequency(ref State state)
		{
			if (state.Knobs[derivedFrom].Proposed == null)
				return;

			Data.Proposed = CalculateFrequency(state.Knobs[derivedFrom].Proposed);
		}
	}
}
