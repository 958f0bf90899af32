using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Intel.PerfTune.RemotingBoundary2
{
    // What crosses the boundary is either a MarshalByRefObject on the server (the services, the
    // test status) or a [Serializable] type of this assembly, the only one the client loads.

    /// <summary>
    /// The one object the server publishes (see PerfTuneChannel).
    /// </summary>
    public interface IService
    {
        ITuning Tuning { get; }

        IMonitoring Monitoring { get; }

        ITesting Testing { get; }

        IProfileStore ProfileStore { get; }

        /// <summary>
        /// Facts of this service; "Instance" names this start of the service.
        /// </summary>
        IDictionary<string, string> Metadata { get; }

        bool Initialized { get; }

        /// <summary>
        /// E.g. "WatchdogTimeout", "UnsupportedPlatform".
        /// </summary>
        IList<string> InitializationErrors { get; }
    }

    public interface ITuning : IAutoTuning
    {
        IState CurrentState { get; }

        bool Propose(IDictionary<KnobID, ValueID> proposal, out IState result);

        bool Propose(IProfile proposal, out IState result);

        void Activate();

        void Reboot();

        void Discard(out IState result);

        event EventHandler<ActiveStateChangedEventArgs> ActiveStateChanged;
    }

    [Serializable]
    public class ActiveStateChangedEventArgs : EventArgs
    {
        public ActiveStateChangedEventArgs(IState currentState)
        {
            CurrentState = currentState;
        }

        public IState CurrentState { get; private set; }
    }

    public interface IProfile
    {
        ProfileID ID { get; }

        string Name { get; }

        IDictionary<KnobID, ValueID> Values { get; }

        XDocument ToXml();
    }

    public interface IProfileStore
    {
        IDictionary<ProfileID, IProfile> Profiles { get; }

        IProfile DefaultsProfile { get; }

        IProfile Save(IProfile profile);

        void Delete(IProfile profile);
    }

    /// <summary>
    /// Chooses the profile to apply, e.g. by the rules whose conditions hold.
    /// </summary>
    public interface IProfileManager
    {
        event EventHandler<ProfileChangedEventArgs> ProfileChanged;
    }

    [Serializable]
    public class ProfileChangedEventArgs : EventArgs
    {
        public ProfileChangedEventArgs(ProfileID newProfileID)
        {
            NewProfileID = newProfileID;
        }

        public ProfileID NewProfileID { get; private set; }
    }

    /// <summary>
    /// A rule that makes a profile active while its conditions hold.
    /// </summary>
    public interface IRule
    {
    }

    /// <summary>
    /// A condition a rule checks, given the rule's parameter string.
    /// </summary>
    public interface ICondition
    {
        bool Evaluate(string parameter);

        event EventHandler Changed;
    }

    [Serializable]
    public class ProfileRuleStateChangedEventArgs : EventArgs
    {
        public ProfileRuleStateChangedEventArgs(bool activeState)
        {
            ActiveState = activeState;
        }

        public bool ActiveState { get; private set; }
    }
}
