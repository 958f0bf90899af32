/*
 * Auto fan controller knob for the off setting. Unlike the duty-cycle knobs it adds no numeric
 * range, so its supported values come only from the base Initialize.
 */
using System.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;

namespace Intel.PerfTune.Knobs
{
    public class FanControllerAutoOffKnob : FanControllerAutoKnob
    {
        public FanControllerAutoOffKnob(RemotingBoundary2.KnobConfiguration config)
            : base(config)
        {
        }

        public bool Initialize(ItemId id, IInitializedHecetaDutyCycleOffSetting initset)
        {
            if (!base.Initialize(id, initset))
            {
                return false;
            }

            this.FanUsages = initset.FanUsages.ToList();
            this.TempUsages = initset.TempUsages.ToList();

            // Sorted ascending, like the other fan controller knobs.
            this.FanUsages.Sort();
            this.TempUsages.Sort();

            return true;
        }
    }
}
