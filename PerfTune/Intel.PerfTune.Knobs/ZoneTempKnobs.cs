/*
 * Zone knobs for temperature settings. Each Initialize runs the base zone setup first, returns
 * false if that fails, and otherwise copies TempUsage from the setting.
 */
namespace Intel.PerfTune.Knobs
{
	using CD = Intel.PerfTune.CommonDefs;
	using RB = Intel.PerfTune.RemotingBoundary2;
	using Inst = Intel.PerfTune.Instrumentation;
	using Svr = Intel.PerfTune.ServerUtilities;

	public class ZoneMinTempKnob : ZoneKnob
	{
		public ZoneMinTempKnob(RB.KnobConfiguration config)
			: base(config)
		{

		}

		public bool Initialize(CD.ItemId id, CD.IInitializedHecetaMinTempSetting initset)
		{
			if (!base.Initialize(id,initset))
				return false;
			
			// Adds values in steps of one from Minimum while not above Maximum, e.g. 40 to 43
			// gives 40, 41, 42, 43; a Maximum below Minimum adds none.
			for (float temp=initset.Minimum;temp <=initset.Maximum; ++temp)
			{
				RB.KnobValue tempvalue=new RB.KnobValue(typeof(float),temp);
				this.UseFormattedDisplayString(ref tempvalue);
				this.Data.SupportedValues.Add(tempvalue);
			}

			this.TempUsage=initset.TempUsage;

			return true;
		}
	}

	public class ZoneTempRangeKnob : ZoneKnob
	{
		public ZoneTempRangeKnob(RB.KnobConfiguration config)
			: base(config)
		{

		}

		public bool Initialize(CD.ItemId id, CD.IInitializedHecetaTempRangeSetting initset)
		{
			if (!base.Initialize(id,initset))
				return false;

			this.TempUsage=initset.TempUsage;
			return true;
		}
	}
}
