using System;
using System.Collections.Generic;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Plugins
{
    /// <summary>
    ///   This class stores orderers for all the knobs defined by these plugins, and assigns them to those knobs.
    /// </summary>
    public static class OrderConfigurator
    {
        /// <summary>
        ///   Enumeration of knob types that have a consistent ordering pattern.
        /// </summary>
        private enum KnobOrderType { Voltage, Ratio, MemoryTiming }

        /// <summary>
        ///   Associates knobs with the correct knob order types.
        /// </summary>
        static Dictionary<KnobID, KnobOrderType> orderTypes = new Dictionary<KnobID, KnobOrderType>
            {
                { new KnobID("CPUCoreVoltage"), KnobOrderType.Voltage },
                { new KnobID("UncoreVoltage"), KnobOrderType.Voltage },
                { new KnobID("MemoryVoltage"), KnobOrderType.Voltage },
                { new KnobID("PCHVoltage"), KnobOrderType.Voltage },
                { new KnobID("ICHVoltage"), KnobOrderType.Voltage },
                { new KnobID("IOHVoltage"), KnobOrderType.Voltage },
                { new KnobID("QPIVoltage"), KnobOrderType.Voltage },
                { new KnobID("MaxNonTurboRatio"), KnobOrderType.Ratio },
                { new KnobID("MaxTurboRatio1Core"), KnobOrderType.Ratio },
                { new KnobID("MaxTurboRatio2Core"), KnobOrderType.Ratio },
                { new KnobID("MaxTurboRatio3Core"), KnobOrderType.Ratio },
                { new KnobID("MaxTurboRatio4Core"), KnobOrderType.Ratio },
                { new KnobID("MaxTurboRatio5Core"), KnobOrderType.Ratio },
                { new KnobID("MaxTurboRatio6Core"), KnobOrderType.Ratio },
                { new KnobID("MemoryMultiplier"), KnobOrderType.Ratio },
                { new KnobID("UncoreMultiplier"), KnobOrderType.Ratio },
                { new KnobID("QPIMultiplier"), KnobOrderType.Ratio },
                { new KnobID("tCL"), KnobOrderType.MemoryTiming },
                { new KnobID("tRCD"), KnobOrderType.MemoryTiming },
                { new KnobID("tRP"), KnobOrderType.MemoryTiming },
                { new KnobID("tRAS"), KnobOrderType.MemoryTiming },
                { new KnobID("CMDRate"), KnobOrderType.MemoryTiming },
                { new KnobID("tWR"), KnobOrderType.MemoryTiming },
                { new KnobID("tRFC"), KnobOrderType.MemoryTiming },
                { new KnobID("tRRD"), KnobOrderType.MemoryTiming },
                { new KnobID("tFAW"), KnobOrderType.MemoryTiming },
                { new KnobID("tRC"), KnobOrderType.MemoryTiming },
                { new KnobID("tWTR"), KnobOrderType.MemoryTiming },
                { new KnobID("tRTP"), KnobOrderType.MemoryTiming }
            };

        /// <summary>
        ///   Configure the specified set of knobs.
        /// </summary>
        public static void Configure(ref IDictionary<KnobID, Knob> knobs)
        {
            // Only knobs present in this set get the orderer; ids listed here but absent are
            // ignored.
            foreach (var orderType in orderTypes.Keys)
            {
                if (knobs.ContainsKey(orderType))
                {
                    knobs[orderType].Order = OrderKnobs;
                }
            }
        }

        /// <summary>
        ///   Order knobs within the given state.
        /// </summary>
        /// <remarks>
        ///   Sets Knobs ActivationOrder for all knobs that are explicitly ordered.
        /// </remarks>
        public static void OrderKnobs(ref State state)
        {
            // The guard ensures ordering is computed once per state, even though many knobs share
            // this orderer and each may invoke it.
            if (state.Ordered)
            {
                return;
            }

            // Only knobs with a pending proposal are ordered; the others keep their existing
            // ActivationOrder.
            foreach (KnobID id in orderTypes.Keys)
            {
                if (state.Knobs.ContainsKey(id) && state.Knobs[id].Proposed != null)
                {
                    switch (orderTypes[id])
                    {
                        case OrderConfigurator.KnobOrderType.Voltage:
                            { // Depending on direction, set a stronger bias for voltage to be set before or after any dependent knob.
                                // A rising voltage gets -2 and runs before ratio increases at +1.
                                // A falling voltage gets +2 and runs after ratio decreases at -1.
                                // An unchanged voltage gets 0.
                                state.Knobs[id].ActivationOrder = -2 * Math.Sign(state.Knobs[id].Proposed.CompareTo(state.Knobs[id].Active));
                            }
                            break;
                        case OrderConfigurator.KnobOrderType.Ratio:
                            { // Order by the direction of the change.
                                // A rising ratio gets +1 and a falling ratio gets -1, so decreases
                                // run before increases.
                                state.Knobs[id].ActivationOrder = Math.Sign(state.Knobs[id].Proposed.CompareTo(state.Knobs[id].Active));
                            }
                            break;
                        case OrderConfigurator.KnobOrderType.MemoryTiming:
                            { // Needs to be reversed from ratio order.
                                // A tighter timing, meaning a lower value, gets +1 and applies
                                // late with the ratio increases. A looser timing gets -1 and
                                // applies early.
                                state.Knobs[id].ActivationOrder = -Math.Sign(state.Knobs[id].Proposed.CompareTo(state.Knobs[id].Active));
                            }
                            break;
                    }
                }
            }

            state.Ordered = true;
        }
    } // end static class
} // end namespace
