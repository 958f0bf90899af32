using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.ServerUtilities.ProcessorDetails;

namespace Intel.PerfTune.Plugins
{
    /// <summary>
    ///   This class stores dependency resolvers for all the knobs defined by these plugins, and assigns them to those knobs.
    /// </summary>
    public static class DependencyConfigurator
    {
        /// <summary>
        ///   The resolvers.
        /// </summary>
        static Dictionary<KnobID, Knob.DependencyResolver> resolvers = new Dictionary<KnobID, Knob.DependencyResolver>
            {
                { new KnobID("TurboModeEnable"), ResolveTurboModeEnable },
                { new KnobID("MaxTurboRatio1Core"), ResolveMaxTurboRatios },
                { new KnobID("MaxTurboRatio2Core"), ResolveMaxTurboRatios },
                { new KnobID("MaxTurboRatio3Core"), ResolveMaxTurboRatios },
                { new KnobID("MaxTurboRatio4Core"), ResolveMaxTurboRatios },
                { new KnobID("MaxTurboRatio5Core"), ResolveMaxTurboRatios },
                { new KnobID("MaxTurboRatio6Core"), ResolveMaxTurboRatios },
                { new KnobID("MemoryMultiplier"), ResolveMemoryAndUncore },
                { new KnobID("UncoreMultiplier"), ResolveMemoryAndUncore }
            };

        /// <summary>
        ///   Configure the specified set of knobs.
        /// </summary>
        public static void Configure(ref IDictionary<KnobID, Knob> knobs)
        {
            // Only knobs present in the passed set get a resolver; resolvers for absent knobs are
            // skipped, so no entry is ever added here.
            foreach (var resolver in resolvers)
            {
                if (knobs.ContainsKey(resolver.Key))
                {
                    knobs[resolver.Key].ResolveDependencies = resolver.Value;
                }
            }
        }

        #region private methods

        /// <summary>
        ///   Resolve TurboModeEnable dependencies within a given state.
        /// </summary>
        /// <remarks>
        ///   This makes the following modifications to the state:
        ///   1) If EISTEnable is present, it enables or disables TurboModeEnable and all the linked turbo and current/power limit knobs
        ///       according to the proposed or active value of EISTEnable.
        ///   2) If EISTEnable is absent, and TurboModeEnable is present with an EIST dependency, then it checks whether EIST was actually enabled in the BIOS.
        ///       If EIST is disabled, it disables TurboModeEnable, forces it to FALSE and records the dependency message as an error.
        ///   3) If TurboModeEnable is present and enabled, it enables or disables the linked knobs according to its value, resets their proposed
        ///       values to their defaults when turbo is off, and disables TurboPowerMax and TurboCurrentMax while TurboCurrentLimiter is set.
        /// </remarks>
        public static void ResolveTurboModeEnable(ref State state)
        {
            KnobID eistID = new KnobID("EISTEnable");
            KnobID tmeID = new KnobID("TurboModeEnable");
            var turboLinkedIds = new List<KnobID> { new KnobID("TurboCurrentLimiter"), new KnobID("MaxTurboRatio1Core"), new KnobID("MaxTurboRatio2Core"), new KnobID("MaxTurboRatio3Core"), new KnobID("MaxTurboRatio4Core"), new KnobID("MaxTurboRatio5Core"), new KnobID("MaxTurboRatio6Core") };
            var currentLinkedIds = new List<KnobID> { new KnobID("TurboPowerMax"), new KnobID("TurboCurrentMax") };
            string EISTDependency = "EISTDependency";

            if (state.Knobs.ContainsKey(eistID))
            {  // Let the EIST dependency dictate the status of our target of interest.
                // A pending proposal takes precedence over the active value, so the result
                // reflects the state that would exist after applying it. The cast throws if both
                // are null or the value is not boolean.
                bool eistSet = (bool)(state.Knobs[eistID].Proposed ?? state.Knobs[eistID].Active);
                if (state.Knobs.ContainsKey(tmeID))
                {
                    state.Knobs[tmeID].Enabled = eistSet;
                }
                // Current and power limit knobs follow EIST directly here, and are then narrowed
                // again below by TurboModeEnable and TurboCurrentLimiter.
                foreach (KnobID id in turboLinkedIds.Concat(currentLinkedIds))
                {
                    if (state.Knobs.ContainsKey(id))
                    {
                        state.Knobs[id].Enabled = eistSet;
                    }
                }
            }
            else if (!ProcessorDetails.IsEISTEnabled() && state.Knobs.ContainsKey(tmeID) && state.Knobs[tmeID].Configuration.Metadata.ContainsKey(EISTDependency))
            {
                state.Knobs[tmeID].Enabled = false;
                // Single throws unless exactly one supported value is false, so a boolean knob
                // with a single false option is assumed.
                var falseValue = state.Knobs[tmeID].SupportedValues.Single(v => !v.BooleanValue);
                state.Knobs[tmeID].Active = falseValue;
                state.Knobs[tmeID].Boot = falseValue;
                state.Knobs[tmeID].Default = falseValue;
                // The dependency text is moved into the error slot, and then removed as a
                // dependency below, so it is reported once as an error.
                state.Knobs[tmeID].Configuration.Metadata["Error"] = state.Knobs[tmeID].Configuration.Metadata[EISTDependency];
            }

            if (state.Knobs.ContainsKey(tmeID))
            { // Let the TurboModeEnable dependency dictate the status of other linked knobs.
                if (state.Knobs[tmeID].Configuration.Metadata.ContainsKey(EISTDependency))
                {
                    // The dependency marker is always stripped after the checks above, so the BIOS
                    // check runs only on the first resolve that sees it.
                    state.Knobs[tmeID].Configuration.Metadata.Remove(EISTDependency);
                }

                if (state.Knobs[tmeID].Enabled)
                { // TurboModeEnable only takes effect if EIST is enabled.
                    var tmeSet = (bool)(state.Knobs[tmeID].Proposed ?? state.Knobs[tmeID].Active);

                    foreach (KnobID id in turboLinkedIds)
                    { // Enable/disable linked switches and wipe out the proposed values when necessary.
                        if (state.Knobs.ContainsKey(id))
                        {
                            // When turbo is off, linked proposals fall back to defaults, so stale
                            // ratio edits are not applied along with a disabled turbo.
                            if (!tmeSet)
                            { state.Knobs[id].Proposed = state.Knobs[id].Default; }
                            state.Knobs[id].Enabled = tmeSet;
                        }
                    }

                    KnobID tclID = new KnobID("TurboCurrentLimiter");
                    // A missing TurboCurrentLimiter counts as not set, which leaves the power and
                    // current maximums editable whenever turbo is on.
                    var tcl = state.Knobs.ContainsKey(tclID) ? (bool)(state.Knobs[tclID].Proposed ?? state.Knobs[tclID].Active) : false;
                    foreach (KnobID id in currentLinkedIds)
                    { // Enable/disable current limiter linked knobs.
                        if (state.Knobs.ContainsKey(id))
                        {
                            if (!tmeSet)
                            { state.Knobs[id].Proposed = state.Knobs[id].Default; }
                            state.Knobs[id].Enabled = tmeSet && !tcl;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Resolve individual core turbo ratios.
        /// </summary>
        /// <remarks>
        ///   This makes the following modifications to the state:
        ///   1) It checks whether any ratio is higher than the ratio for fewer active cores.  If any such scenario is found, it picks as baseline
        ///       the first ratio of the last proposal, raises the ratios at lower indices and lowers the ratios at higher indices to keep them ordered.
        /// </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static void ResolveMaxTurboRatios(ref State state)
        {
            List<KnobID> turboRatioIds = new List<KnobID> { new KnobID("MaxTurboRatio1Core"), new KnobID("MaxTurboRatio2Core"), new KnobID("MaxTurboRatio3Core"), new KnobID("MaxTurboRatio4Core"), new KnobID("MaxTurboRatio5Core"), new KnobID("MaxTurboRatio6Core") };

            // Ratios must be non-increasing as core count rises. For example, 40, 39, 39, 41
            // breaks the order at the fourth entry because 41 > 39.
            KnobValue max = new KnobValue(typeof(int), int.MaxValue);
            bool abort = false;
            foreach (KnobID id in turboRatioIds)
            {
                if (state.Knobs.ContainsKey(id))
                {
                    KnobValue value = state.Knobs[id].Proposed ?? state.Knobs[id].Active;
                    // Missing knobs are skipped, so gaps in the list do not break the ordering
                    // check.
                    if (value > max)
                    {
                        abort = true;
                        break;
                    }
                    max = value;
                }
            }

            if (abort)
            {
                // The baseline is the lowest-index ratio in the last proposal, or the 1-core ratio
                // if there is none. That value is kept and the others are bent around it.
                KnobID baselineID = turboRatioIds[0];
                if (state.LastProposal != null)
                {
                    foreach (KnobID id in turboRatioIds)
                    {
                        if (state.LastProposal.ContainsKey(id))
                        {
                            baselineID = id;
                            break;
                        }
                    }
                }

                // The lower indices are walked from nearest to farthest, so each one only needs to
                // be at least its already-fixed neighbour.
                var falseBaseIds = turboRatioIds.Where(r => r.CompareTo(baselineID) < 0).OrderByDescending(r => r);
                // The baseline knob is indexed without a ContainsKey check, so it must exist in
                // the state.
                KnobValue limit = state.Knobs[baselineID].Proposed ?? state.Knobs[baselineID].Active;
                foreach (KnobID id in falseBaseIds)
                { // Rewrite entries with lower indices.
                    if (state.Knobs.ContainsKey(id))
                    {
                        KnobValue value = state.Knobs[id].Proposed ?? state.Knobs[id].Active;
                        if (value < limit)
                        {
                            // The smallest supported value at or above the limit is chosen. For a
                            // limit of 41 with supported values 38–45, the result is 41. If none
                            // qualifies, FirstOrDefault returns null and the next comparison uses
                            // null.
                            value = state.Knobs[id].Proposed = state.Knobs[id].SupportedValues.FirstOrDefault(v => v.Operand.Value >= (int) limit);
                        }
                        limit = value;
                    }
                }

                var trueBaseIds = turboRatioIds.Where(r => r.CompareTo(baselineID) > 0).OrderBy(r => r);
                limit = state.Knobs[baselineID].Proposed ?? state.Knobs[baselineID].Active;
                foreach (KnobID id in trueBaseIds)
                { // Rewrite entries with higher indices.
                    if (state.Knobs.ContainsKey(id))
                    {
                        KnobValue value = state.Knobs[id].Proposed ?? state.Knobs[id].Active;
                        if (value > limit)
                        {
                            // The largest supported value at or below the limit is chosen, which
                            // keeps higher-core ratios no greater than the nearer ones.
                            value = state.Knobs[id].Proposed = state.Knobs[id].SupportedValues.LastOrDefault(v => v.Operand.Value <= (int) limit);
                        }
                        limit = value;
                    }
                }
            }
        }

        /// <summary>
        /// Resolve memory and uncore dependencies.
        /// </summary>
        /// <remarks>
        /// This makes the following modifications to the state:
        /// 1) It checks whether memory and uncore are sane, and if not attempts to correct whichever of them was not part of the last proposal.
        /// 2) If both or neither of them were part of the last proposal, it marks the state as invalid and records the errors.
        /// </remarks>
        public static void ResolveMemoryAndUncore(ref State state)
        {
            KnobID memoryMultiplierID = new KnobID("MemoryMultiplier");
            KnobID uncoreMultiplierID = new KnobID("UncoreMultiplier");
            KnobID xmpID = new KnobID("XMP");
            if (state.Knobs.ContainsKey(memoryMultiplierID) && state.Knobs.ContainsKey(uncoreMultiplierID))
            {
                float memoryMultiplier = (float) (state.Knobs[memoryMultiplierID].Proposed ?? state.Knobs[memoryMultiplierID].Active);
                float uncoreMultiplier = (float) (state.Knobs[uncoreMultiplierID].Proposed ?? state.Knobs[uncoreMultiplierID].Active);

                // The pair is inconsistent when memory exceeds what the uncore allows, or when
                // uncore is below what the memory needs. Both limits come from the processor.
                bool abort = (memoryMultiplier > ProcessorDetails.GetMaximumMemoryMultiplier(uncoreMultiplier) || uncoreMultiplier < ProcessorDetails.GetMinimumUncoreMultiplier(memoryMultiplier));
                if (abort)
                {
                    // An XMP entry in the last proposal counts as a memory request, even without
                    // an explicit multiplier.
                    if (state.LastProposal != null && (state.LastProposal.ContainsKey(memoryMultiplierID) || state.LastProposal.ContainsKey(xmpID)))
                    { // If the last proposal included memory parameters, we need to assume they should be preserved.
                        if (state.LastProposal.ContainsKey(uncoreMultiplierID))
                        { // If both memory and uncore were included in the last proposal, we need to be pessimistic about their consistency.
                            state.Valid = false;

                            if (memoryMultiplier > ProcessorDetails.GetMaximumMemoryMultiplier(uncoreMultiplier))
                            { // Memory is too fast, queue a critical error.
                                state.Errors[memoryMultiplierID] = LogTools.Format(@"{0} {1} is greater than the maximum supported value of {2} when {3} is {4}", memoryMultiplierID, memoryMultiplier, ProcessorDetails.GetMaximumMemoryMultiplier(uncoreMultiplier), uncoreMultiplierID, uncoreMultiplier);
                            }
                            if (uncoreMultiplier < ProcessorDetails.GetMinimumUncoreMultiplier(memoryMultiplier))
                            { // Uncore is too slow, queue a critical error.
                                state.Errors[uncoreMultiplierID] = LogTools.Format(@"{0} {1} is less than the minimum supported value of {2} when {3} is {4}", uncoreMultiplierID, uncoreMultiplier, ProcessorDetails.GetMinimumUncoreMultiplier(memoryMultiplier), memoryMultiplierID, memoryMultiplier);
                            }
                        }
                        else
                        { // Memory was specified, but uncore was not; pick uncore to match memory.
                            // The slowest supported uncore that still meets the minimum is chosen.
                            // Min throws if no supported value qualifies.
                            state.Knobs[uncoreMultiplierID].Proposed = state.Knobs[uncoreMultiplierID].SupportedValues.Where(v => (float) v >= ProcessorDetails.GetMinimumUncoreMultiplier(memoryMultiplier)).Min();
                        }
                    }
                    else
                    { // Memory was not proposed.
                        if ((state.LastProposal != null) && state.LastProposal.ContainsKey(uncoreMultiplierID))
                        { // Uncore was specified, but memory wasn't.  Pick a memory that doesn't require modifying uncore.
                            // The fastest supported memory multiplier the current uncore allows is
                            // chosen. Max throws if none qualifies.
                            state.Knobs[memoryMultiplierID].Proposed = state.Knobs[memoryMultiplierID].SupportedValues.Where(v => (float) v <= ProcessorDetails.GetMaximumMemoryMultiplier(uncoreMultiplier)).Max();
                        }
                        else
                        { // No basis for picking one or the other; queue up critical errors.
                            // Nothing in the last proposal says which knob to keep, so the state
                            // is rejected instead of guessing.
                            state.Valid = false;

                            if (memoryMultiplier > ProcessorDetails.GetMaximumMemoryMultiplier(uncoreMultiplier))
                            { // Memory is too fast, but don't force uncore to be slow too since neither setting was requested.
                                state.Errors[memoryMultiplierID] = LogTools.Format(@"{0} {1} is greater than the maximum supported value of {2} when {3} is {4}", memoryMultiplierID, memoryMultiplier, ProcessorDetails.GetMaximumMemoryMultiplier(uncoreMultiplier), uncoreMultiplierID, uncoreMultiplier);
                            }
                            if (uncoreMultiplier < ProcessorDetails.GetMinimumUncoreMultiplier(memoryMultiplier))
                            { // Uncore is too slow, but don't force memory to be slower because neither setting was requested.
                                state.Errors[uncoreMultiplierID] = LogTools.Format(@"{0} {1} is less than the minimum supported value of {2} when {3} is {4}", uncoreMultiplierID, uncoreMultiplier, ProcessorDetails.GetMinimumUncoreMultiplier(memoryMultiplier), memoryMultiplierID, memoryMultiplier);
                            }
                        }
                    }
                }
            }
        }

        #endregion

    } // end static class
} // end namespace
