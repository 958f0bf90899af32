using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Profiles
{
    /// <summary>
    /// Chooses the profile to apply from its rules: the profile of the active rule with the highest
    /// priority (the first added among equals). ProfileChanged is raised whenever that choice
    /// changes; a null ID means that no rule is active.
    /// </summary>
    public class ProfileManager : IProfileManager
    {
        private readonly object theLock = new object();
        private readonly List<ProfileRule> rules = new List<ProfileRule>();
        private ProfileID activeProfileId;

        public event EventHandler<ProfileChangedEventArgs> ProfileChanged;

        public void AddRule(ProfileRule rule)
        {
            lock (theLock)
            {
                rules.Add(rule);
                rule.StateChanged += Rule_StateChanged;
                Update();
            }
        }

        private void Rule_StateChanged(object sender, ProfileRuleStateChangedEventArgs e)
        {
            lock (theLock)
            {
                Update();
            }
        }

        /// <summary>
        /// Caller holds theLock.
        /// </summary>
        private void Update()
        {
            var rule = rules.Where(r => r.ActiveState).OrderByDescending(r => r.Priority).FirstOrDefault();
            var profileId = rule != null ? rule.ProfileID : null;
            if (profileId != activeProfileId)
            {
                activeProfileId = profileId;
                Logger.Trace("Managed profile changed to {0}", (object)profileId ?? "None");
                var notify = ProfileChanged;
                if (notify != null)
                {
                    notify(this, new ProfileChangedEventArgs(profileId));
                }
            }
        }
    }
}
