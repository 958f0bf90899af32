/*
 * Applies tuning profiles when the profile manager reports a change, and restores the tuning state
 * that existed before the first one. The constructor resolves the manager, tuning and
 * profile-store services. It subscribes to ProfileChanged only when all three resolve. Each
 * notification is looked up in the store and assigned to AppliedProfile, whose setter proposes and
 * activates the profile through ITuning. A null ID instead restores the captured original state,
 * and Dispose detaches the handler.
 */
using System;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;
using IoC = Intel.Utilities.IoC;

namespace Intel.PerfTune.Profiles
{
    public class Agent : IDisposable
    {
        #region Protected Properties
        protected IProfileManager Manager
        {
            get; 
            private set;
        }
        protected ITuning Tuning
        {
            get; 
            private set;
        }
        /// <summary>
        /// Snapshot of the tuning state taken before the first successful application. It stays
        /// fixed across later applications and is cleared only after a successful restore.
        /// </summary>
        protected IProfile OriginalProfile
        {
            get;
            private set;
        }
        protected IProfileStore ProfileStore
        {
            get;
            private set;
        }
        #endregion

        #region Private Fields
        private IProfile appliedProfile;
        #endregion

        #region Public Properties
        public IProfile AppliedProfile
        {
            get
            {
                return appliedProfile;
            }
            protected set
            {
                // Reassigning the profile already applied does nothing, so no tuning work is
                // repeated.
                if (appliedProfile != value)
                {
                    if (value != null)
                    {
                        //
                        // Apply new Profile
                        //
                        var current = Tuning.CurrentState.ToProfile();
                        // The snapshot is taken before proposing, so it still holds the state from
                        // before this profile; it is kept only if no original exists yet. Example:
                        // apply A, then B, then clear, and the state returns to what it was before
                        // A.
                        IState finalState; 
                        // Only an accepted proposal is activated and recorded. On rejection
                        // AppliedProfile keeps its previous value.
                        if (Tuning.Propose(value,out finalState))
                        {
                            Tuning.Activate();
                            appliedProfile = value;
                            if (OriginalProfile == null)
                                OriginalProfile = current;
                        }
                        else
                        {
                            Logger.TraceError("Failed to Apply Profile (ID={0})", value.ID.ToString());
                        }
                    }
                    else if (OriginalProfile != null)
                    {
                        //
                        // Restore Original Profile
                        //
                        Logger.Trace("Restoring Original Profile (ID={0})", OriginalProfile.ID.ToString());
                        // Clearing when nothing was captured falls through and does nothing. A
                        // successful restore nulls both AppliedProfile and OriginalProfile, so the
                        // next application takes a fresh snapshot.
                        IState finalState; 
                        if (Tuning.Propose(OriginalProfile, out finalState))
                        {
                            Tuning.Activate();
                            appliedProfile = value;
                            OriginalProfile = null;
                        }
                        else
                        {
                            Logger.TraceError("Failed to Restore Profile (ID={0})", OriginalProfile.ID.ToString());
                        }
                    }
                }
            }
        }
        #endregion

        #region Constructors
        public Agent()
        {

            Manager = IoC.Resolve<IProfileManager>();
            Tuning = IoC.Resolve<ITuning>();
            ProfileStore = IoC.Resolve<IProfileStore>();
            // Without all three services the handler is never attached, so the agent only logs
            // which services are missing.
            if (Manager != null && Tuning != null && ProfileStore != null)
            {
                Manager.ProfileChanged += OnManagedProfileChanged;
                Logger.Trace("Profiles.Agent initialized.");
            }
            else
            {
                if (Manager == null)
                {
                    Logger.TraceError("IProfileManager interface is not available");
                }
                if (Tuning == null)
                {
                    Logger.TraceError("ITuning interface is not available");
                }
                if (ProfileStore == null)
                {
                    Logger.TraceError("IProfileStore interface is not available");
                }
            }
        }
        #endregion

        public override string ToString()
        {
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                "ProfileAgent:  AppliedProfile = {0}",
                appliedProfile != null ? appliedProfile.ToString() : "None");
        }

        /// <summary>
        /// Turns a manager notification into an AppliedProfile assignment. An ID missing from the
        /// store is logged and ignored, and an ID mapped to null is ignored silently.
        /// </summary>
        void OnManagedProfileChanged(Object sender, ProfileChangedEventArgs e)
        {
            // A null ID clears AppliedProfile, which restores the original tuning state.
            if (e.NewProfileID != null)
            {
                IProfile p;
                if (ProfileStore.Profiles.TryGetValue(e.NewProfileID, out p))
                {
                    if (p != null)
                    {
                        //
                        // Apply the Profile
                        //
                        Logger.Trace("Applying Profile: {0}", p.ToString());
                        AppliedProfile = p;
                    }
                }
                else
                {
                    Logger.TraceWarn("Cannot find profile to apply with ID = {0}", e.NewProfileID);
                }
            }
            else
            {
                Logger.TraceWarn("Removing Applied Profile");
                AppliedProfile = null;
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Only explicit disposal detaches from the manager, which stops further profile changes.
        /// Whatever tuning is currently applied is left in place.
        /// </summary>
        protected virtual void Dispose(Boolean explicitDisposing)
        {
            if (explicitDisposing && Manager != null)
            {
                Manager.ProfileChanged -= OnManagedProfileChanged;
                Logger.Trace("Profiles.Agent Disposed!");
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
