/*
 * Zone knob for the minimum temperature, offering every whole value from Minimum to Maximum
 * inclusive as a float choice.
 */
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class ZoneMinTempKnob : ZoneKnob
    {
        public ZoneMinTempKnob(KnobConfiguration config)
            : base(config)
        {
        }

        public bool Initialize(ItemId id, IInitializedHecetaMinTempSetting initset)
        {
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

            // The single sensor byte by which MatchKnobs joins this zone to auto fan controllers.
            this.TempUsage = initset.TempUsage;

            return true;
        }
    }
}
