/*
 * Common base for all fan controller knobs, holding the fan indices that
 * CoolingKnobs.MatchMonitors adds to RESERVED_MONITOR_FAN_SPEED_START to find monitors.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class FanControllerKnob : VanillaKnob
    {
        /// <summary>
        /// Set by a subclass Initialize; null before then.
        /// </summary>
        public List<byte> FanUsages { get; protected set; }

        public FanControllerKnob(KnobConfiguration config)
            : base(config)
        {
            // new knobs may have these
            if (!this.Data.Configuration.Properties.ContainsKey("Fans"))
                this.Data.Configuration.Properties.Add("Fans", String.Empty);
        }
    }
}
