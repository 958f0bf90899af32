/*
 * Zone knob for the all-on temperature, offering a stepped range of temperatures plus the single
 * sensor that links the zone to fan controllers.
 */
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;


namespace Intel.PerfTune.Knobs
{
    public class ZoneAllOnKnob : ZoneKnob
    {
        public ZoneAllOnKnob(KnobConfiguration config)
            : base(config)
        {
        }


        public bool Initialize(ItemId id, IInitializedAllOnTempSetting initset)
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

            // CoolingKnobs.MatchKnobs pairs this zone with every auto fan controller whose
            // TempUsages contains this byte.
            this.TempUsage = initset.TempUsage;


            return true;
        }
    }
}
