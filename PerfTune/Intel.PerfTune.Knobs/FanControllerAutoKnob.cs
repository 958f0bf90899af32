/*
 * Base for fan controllers driven by temperature, adding the sensor list that
 * CoolingKnobs.MatchKnobs joins against zone knobs.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class FanControllerAutoKnob : FanControllerKnob
    {
        /// <summary>
        /// Null until a subclass Initialize fills it.
        /// </summary>
        public List<byte> TempUsages { get; protected set; }

        public FanControllerAutoKnob(KnobConfiguration config)
            : base(config)
        {
            // new knobs may have these
            if (!this.Data.Configuration.Properties.ContainsKey("Zones"))
                this.Data.Configuration.Properties.Add("Zones", String.Empty);
        }
    }
}
