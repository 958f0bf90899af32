/*
 * Offers a choice among the memory's XMP profiles as a knob whose supported values are ProfileNone
 * followed by each profile's selection. Initialize must run first: it reads the profiles through
 * IXmpSupport and keeps the knob map. When a profile is proposed, ResolveProfile, hooked in as
 * ResolveDependencies, converts the profile's timings into clocks of its tCKmin and proposes the
 * nearest supported value on each matching knob in the state, plus the voltage and the multiplier.
 * Activate then only records the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.ServerUtilities.XMP;
using Intel.Utilities;

namespace Intel.PerfTune.Knobs
{
    /// <summary>
    /// Chooses one of the memory's XMP profiles. Proposing a profile proposes the memory knobs'
    /// values the profile asks for; the memory knobs then apply them.
    /// </summary>
    public class XMPKnob : Knob
    {
        // the profile's timings (ns) each memory timing knob takes, in memory clocks
        private static readonly Dictionary<KnobID, XmpProfileSettings> timingKnobs = new Dictionary<KnobID, XmpProfileSettings>
            {
                { new KnobID("tCL"), XmpProfileSettings.tAA },
                { new KnobID("tRCD"), XmpProfileSettings.tRCD },
                { new KnobID("tRP"), XmpProfileSettings.tRP },
                { new KnobID("tRAS"), XmpProfileSettings.tRASmin },
                { new KnobID("tWR"), XmpProfileSettings.tWRmin },
                { new KnobID("tRFC"), XmpProfileSettings.tRFC },
                { new KnobID("tRRD"), XmpProfileSettings.tRRD },
                { new KnobID("tFAW"), XmpProfileSettings.tFAW },
                { new KnobID("tRC"), XmpProfileSettings.tRC },
                { new KnobID("tWTR"), XmpProfileSettings.tWTR },
                { new KnobID("tRTP"), XmpProfileSettings.tRTP }
            };
        private static readonly KnobID voltageID = new KnobID("MemoryVoltage");
        private static readonly KnobID multiplierID = new KnobID("MemoryMultiplier");
        private static readonly KnobID hostClockID = new KnobID("HostClockFrequency");

        private IDictionary<XmpSelection, IXmpProfile> profiles;
        private IDictionary<KnobID, Knob> knobs;

        public XMPKnob(KnobConfiguration config)
            : base(config)
        {
            ResolveDependencies = ResolveProfile;
        }

        /// <summary>
        /// Reads the memory's profiles; false when it has none.
        /// </summary>
        public bool Initialize(IDictionary<KnobID, Knob> knobs)
        {
            IXmpSupport xmp = IoC.Resolve<IXmpSupport>();
            if (xmp == null)
                return false;
            // Init must run before Profiles is read; a null or empty dictionary leaves the knob
            // uninitialised, and its status is only traced.
            xmp.Init();
            if (xmp.Profiles == null || xmp.Profiles.Count == 0)
            {
                LoggerBase<Instrumentation.Core.Logger>.Trace("No XMP profile found (status {0})", xmp.Status);
                return false;
            }
            this.knobs = knobs;
            profiles = xmp.Profiles;

            // ProfileNone comes first and the profiles follow in ascending order, so
            // SupportedValues[0] is always ProfileNone, which the next line makes the boot,
            // default and active value.
            foreach (XmpSelection sel in new[] { XmpSelection.ProfileNone }.Concat(profiles.Keys.OrderBy(s => s)))
            {
                KnobValue val = new KnobValue(typeof(int), (int)sel);
                UseFormattedDisplayString(ref val);
                Data.SupportedValues.Add(val);
            }
            Data.Boot = Data.Default = Data.Active = Data.SupportedValues[0];
            Data.Proposed = null;
            Data.Settable = true;
            // A reboot is needed when any timing knob or the multiplier knob needs one; the
            // voltage knob does not count.
            Data.RebootRequired = knobs.Values.Any(k => k.Data.RebootRequired && (timingKnobs.ContainsKey(k.Data.Configuration.ID) || k.Data.Configuration.ID.Equals(multiplierID)));
            return true;
        }

        public override bool Validate(ValueID value)
        {
            return Data.SupportedValues.Exists(v => v.ID.Equals(value));
        }

        public override void Propose(ValueID value)
        {
            // Single throws unless exactly one supported value matches, so a value should pass
            // Validate first.
            Data.Proposed = Data.SupportedValues.Single(v => v.ID.Equals(value));
        }

        public override void Activate(bool commit)
        {
            // the memory knobs apply the profile's values; this knob only records the choice
            if (commit)
                Data.Committed = Data.Proposed;
            else
                Data.Active = Data.Proposed;
            Data.Proposed = null;
        }

        /// <summary>
        /// Proposes, for each memory knob, the supported value nearest to what the chosen profile
        /// asks for: timings and voltage no lower, the multiplier no higher.
        /// </summary>
        public void ResolveProfile(ref State state)
        {
            if (Data.Proposed == null || Data.Proposed.IntValue == (int)XmpSelection.ProfileNone)
                return;
            IXmpProfile profile = profiles[(XmpSelection)Data.Proposed.IntValue];
            float tCK = ProfileValue(profile, XmpProfileSettings.tCKmin);

            foreach (var timing in timingKnobs)
            {
                // Timings that have no knob in the state, or that the profile does not give, are
                // skipped. For tAA 13.75 ns and tCK 1.25 ns, the quotient 11 minus 0.01 rounds up
                // to 11; the 0.01 keeps a float result such as 11.0000005 from becoming 12.
                if (state.Knobs.ContainsKey(timing.Key) && profile.ProfileSettings.ContainsKey(timing.Value))
                    ProposeAtLeast(state.Knobs[timing.Key], (float)Math.Ceiling(ProfileValue(profile, timing.Value) / tCK - 0.01f));
            }
            if (state.Knobs.ContainsKey(voltageID) && profile.ProfileSettings.ContainsKey(XmpProfileSettings.MemoryVoltage))
                ProposeAtLeast(state.Knobs[voltageID], ProfileValue(profile, XmpProfileSettings.MemoryVoltage));
            if (state.Knobs.ContainsKey(multiplierID) && state.Knobs.ContainsKey(hostClockID))
            {
                // DDR: two transfers per clock of tCK ns
                KnobValue hostClock = state.Knobs[hostClockID].Proposed ?? state.Knobs[hostClockID].Active;
                // For tCK 1.25 ns the rate is 2000 / 1.25 = 1600, and a host clock value of 100
                // gives a multiplier of 16.
                float multiplier = 2000f / tCK / hostClock.FloatValue;
                // This picks the largest supported multiplier not above the target, with 0.01 of
                // slack; when none qualifies, the multiplier proposal is left as it was.
                KnobValue best = state.Knobs[multiplierID].SupportedValues.Where(v => v.FloatValue <= multiplier + 0.01f).OrderBy(v => v.FloatValue).LastOrDefault();
                if (best != null)
                    state.Knobs[multiplierID].Proposed = best;
            }
        }

        private static float ProfileValue(IXmpProfile profile, XmpProfileSettings setting)
        {
            // The profile's boxed value is converted to float whatever its numeric type.
            return Convert.ToSingle(profile.ProfileSettings[setting].Profile.Value);
        }

        private static void ProposeAtLeast(KnobData knob, float needed)
        {
            // This picks the smallest supported value not below the need, with 0.001 of slack for
            // float error; when every value is lower, the knob's proposal stays unchanged.
            KnobValue best = knob.SupportedValues.Where(v => v.FloatValue >= needed - 0.001f).OrderBy(v => v.FloatValue).FirstOrDefault();
            if (best != null)
                knob.Proposed = best;
        }
    }
}
