using System;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class ZoneKnob : VanillaKnob
    {
        //! Temperature usage linking zone knobs to fan controller knobs (one-to-one)
        public Byte TempUsage { get; protected set; }

        public ZoneKnob(KnobConfiguration config)
            : base(config)
        {
            // new knobs may have these
            if (!this.Data.Configuration.Properties.ContainsKey("FanControllers"))
                this.Data.Configuration.Properties.Add("FanControllers", String.Empty);
        }
    }
}
