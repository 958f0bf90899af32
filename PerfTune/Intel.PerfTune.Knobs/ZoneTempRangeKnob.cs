/*
 * Zone knob for the temperature range setting, built like the other zone knobs from a stepped
 * range and one sensor.
 */
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class ZoneTempRangeKnob : ZoneKnob
    {
        public ZoneTempRangeKnob(KnobConfiguration config)
            : base(config)
        {
        }

        public bool Initialize(ItemId id, IInitializedHecetaTempRangeSetting initset)
        {
            // Resolves to VanillaKnob.Initialize, which returns false for a null setting before
            // the range is read.
            if (!base.Initialize(id, initset))
            {
                return false;
            }

            for (var i = initset.Minimum; i <= initset.Maximum; i++)
            {
                var val = new KnobValue(typeof(float), i);
                UseFormattedDisplayString(ref val);
                Data.SupportedValues.Add(val);
            }

            this.TempUsage = initset.TempUsage;

            return true;
        }
    }
}
