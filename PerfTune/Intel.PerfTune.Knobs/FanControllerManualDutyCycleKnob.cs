/*
 * Manual fan controller knob with a stepped duty-cycle range and a sorted fan list but no
 * temperature sensors. CoolingKnobs.MatchMonitors binds it to fan monitors, but MatchKnobs never
 * links it to zones.
 */
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;
using System.Linq;

namespace Intel.PerfTune.Knobs
{
    public class FanControllerManualDutyCycleKnob : FanControllerKnob
    {
        public FanControllerManualDutyCycleKnob(KnobConfiguration config)
            : base(config)
        {
        }


        public bool Initialize(ItemId id, IInitializedFanControllerConfigSetting initset)
        {
            if (!base.Initialize(id, initset))
            {
                return false;
            }

            // Uses the same inclusive unit-step range as the auto duty-cycle knob, appended after
            // any supported values the base added.
            for (var i = initset.Minimum; i <= initset.Maximum; i++)
            {
                var val = new KnobValue(typeof(float), i);
                UseFormattedDisplayString(ref val);
                Data.SupportedValues.Add(val);
            }

            this.FanUsages = initset.FanUsages.ToList();
            this.FanUsages.Sort();

            return true;
        }
    }
}
