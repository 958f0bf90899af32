/*
 * Auto fan controller knob whose supported values are a stepped duty-cycle range, carrying both
 * the fans it drives and the temperature sensors it follows.
 */
using System.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class FanControllerAutoDutyCycleKnob : FanControllerAutoKnob
    {
        public FanControllerAutoDutyCycleKnob(KnobConfiguration config)
            : base(config)
        {
        }

        public bool Initialize(ItemId id, IInitializedHecetaAutoFanControllerConfigSetting initset)
        {
            if (!base.Initialize(id, initset))
            {
                return false;
            }

            // Adds one float value per unit step from Minimum to Maximum inclusive; for example,
            // 30 and 33 give 30, 31, 32, 33. If Minimum is above Maximum, none are added.
            for (var i = initset.Minimum; i <= initset.Maximum; i++)
            {
                var val = new KnobValue(typeof(float), i);
                UseFormattedDisplayString(ref val);
                Data.SupportedValues.Add(val);
            }

            this.FanUsages = initset.FanUsages.ToList();
            this.TempUsages = initset.TempUsages.ToList();

            this.FanUsages.Sort();
            this.TempUsages.Sort();

            return true;
        }
    }
}
