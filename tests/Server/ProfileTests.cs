/*
 * Covers saving, watching, deleting and applying tuning profiles, the defaults profile and the
 * power-source rule. Services that the code under test resolves but the test does not exercise
 * come from Fake proxies. Register installs each one and restores the previous registration on
 * dispose. Every store uses its own new folder under the temp path, so tests never see each
 * other's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Xml.Linq;
using Intel.SELRITIA.Logging;
using Intel.PerfTune.Profiles;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// An interface whose calls a function answers (by method name and arguments; out arguments
    /// are set in the array), for the services a test needs but does not exercise.
    /// </summary>
    internal class Fake<T> : RealProxy
    {
        /// <summary>
        /// Receives the member name and the argument array and returns the call's result.
        /// Properties and events appear under their get_, set_ and add_ accessor names.
        /// </summary>
        private readonly Func<string, object[], object> m_Answer;

        private Fake(Func<string, object[], object> answer) : base(typeof(T))
        {
            m_Answer = answer;
        }

        public static T Of(Func<string, object[], object> answer)
        {
            // The transparent proxy can be cast to T and sends every member call to Invoke.
            return (T)new Fake<T>(answer).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            // The function may write into args. The whole array is returned as the call's out
            // arguments, so values written into it become the caller's out and ref values.
            object result = m_Answer(call.MethodName, args);
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }
    }

    public class ProfileTests
    {
        private static readonly KnobID Turbo = new KnobID("TurboModeEnable");
        private static readonly KnobID Voltage = new KnobID("CPUCoreVoltage");

        /// <summary>
        /// Registers instance as T until disposed; then the one registered before (by a server
        /// another test started) comes back.
        /// </summary>
        internal static IDisposable Register<T>(T instance) where T : class
        {
            // Captures whatever is registered now. If that is null, disposing restores nothing and
            // the new instance stays registered.
            T previous = IoC.Resolve<T>();
            IoC.RegisterInstance(instance);
            return new Restore(() => { if (previous != null) IoC.RegisterInstance(previous); });
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action m_Action;

            public Restore(Action action)
            {
                m_Action = action;
            }

            public void Dispose()
            {
                m_Action();
            }
        }

        private static string NewFolder()
        {
            // A GUID formatted without dashes makes every folder name unique.
            return Path.Combine(Path.GetTempPath(), "Profiles" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void SavedProfileIsWrittenReloadedAndDeleted()
        {
            string folder = NewFolder();
            var values = new Dictionary<KnobID, ValueID> { { Turbo, new ValueID(1) }, { Voltage, new ValueID(1.25m) } };
            Directory.CreateDirectory(folder);
            // The notes file fits the Profile*.xml naming but is not a profile. The Single
            // assertion below fails if either store loads it.
            File.WriteAllText(Path.Combine(folder, "ProfileNotes.xml"), "<notes/>");
            using (var store = new ProfileStore(folder))
            using (var watching = new ProfileStore(folder, true))
            {
                var changed = new AutoResetEvent(false);
                // The watching store raises Changed when the folder changes. An AutoResetEvent is
                // consumed by each wait, so the save and the delete each need their own signal.
                watching.Changed += (s, e) => changed.Set();

                IProfile saved = store.Save(new Profile(values));
                string file = Path.Combine(folder, "Profile" + saved.ID + ".xml");
                Assert.True(File.Exists(file));
                Assert.True(changed.WaitOne(5000));
                Assert.Equal(values, Assert.Single(watching.Profiles).Value.Values);
                // The ID read back from the file name equals one parsed from the saved ID's
                // string, so IDs round-trip through text.
                Assert.True(watching.Profiles.ContainsKey(new ProfileID(saved.ID.ToString())));
                // Saving the same values again gives a new ID instead of overwriting the first
                // file.
                Assert.NotEqual(saved.ID, store.Save(new Profile(values)).ID);

                store.Delete(saved);
                Assert.False(File.Exists(file));
                Assert.False(store.Profiles.ContainsKey(saved.ID));
                Assert.True(changed.WaitOne(5000));
                Assert.False(watching.Profiles.ContainsKey(saved.ID));
            }
        }

        [Fact]
        public void SaveThatCannotWriteLeavesTheStoreAsItWas()
        {
            string folder = NewFolder();
            using (var store = new ProfileStore(folder))
            {
                // A directory with the target file's name makes the write fail. After the
                // exception the store must not list the profile.
                Directory.CreateDirectory(Path.Combine(folder, "ProfileX.xml"));
                var profile = new Profile(new ProfileID("X"), "X", new Dictionary<KnobID, ValueID> { { Turbo, new ValueID(1) } });
                Assert.ThrowsAny<Exception>(() => store.Save(profile));
                Assert.False(store.Profiles.ContainsKey(new ProfileID("X")));
            }
        }

        [Fact]
        public void ClientPreTuneStageReadsTheValuesOfAProfilesXml()
        {
            XDocument doc = new Profile(new Dictionary<KnobID, ValueID> { { Turbo, new ValueID(true) } }).ToXml();
            // The logs folder under the base directory is created before the helper is called. The
            // file name is unique per run.
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "logs");
            string file = "PreTune" + Guid.NewGuid().ToString("N") + ".xml";
            // Only the values element of the profile XML is written. The read side is looked up by
            // the lower-cased knob ID.
            AutoTuningHelper.WritePreAutoTuneStage(file, doc.Descendants("values").First().ToString());
            Assert.Equal("True", AutoTuningHelper.ReadPreAutoTuneStage(file)["turbomodeenable"].Value);
        }

        [Fact]
        public void DefaultsProfileHoldsTheKnobsDefaultsAndCannotBeSaved()
        {
            var knob = new KnobData { Configuration = new KnobConfiguration { ID = Turbo }, Default = new KnobValue(typeof(bool), true) };
            // The fake state answers every call with one knob whose default is true, and the fake
            // tuning answers every call with that state. The defaults profile therefore holds just
            // this knob.
            IState state = Fake<IState>.Of((name, args) => new Dictionary<KnobID, IKnob> { { Turbo, knob } });
            using (Register(Fake<ITuning>.Of((name, args) => state)))
            using (var store = new ProfileStore(NewFolder()))
            {
                IProfile defaults = store.DefaultsProfile;
                Assert.Equal(new ValueID(true), defaults.Values[Turbo]);
                // The store refuses to save its own defaults profile with ArgumentException.
                Assert.Throws<ArgumentException>(() => store.Save(defaults));
            }
        }

        [Fact]
        public void PowerSourceRuleAppliesItsProfileWhenThePowerSourceChanges()
        {
            // The fake power manager keeps every handler added to PowerModeChanged, so the test
            // can raise the event itself. It reports whatever mode the local variable holds at the
            // time of the call.
            EventHandler<PowerModeChangeEventArgs> powerModeChanged = null;
            PowerModeInfo mode = PowerModeInfo.AC;
            var proposed = new List<IProfile>();
            IState state = Fake<IState>.Of((name, args) => new Profile(new Dictionary<KnobID, ValueID>()));
            var manager = new ProfileManager();
            using (var store = new ProfileStore(NewFolder()))
            using (Register(Fake<IPowerManager>.Of((name, args) =>
            {
                if (name == "add_PowerModeChanged") powerModeChanged += (EventHandler<PowerModeChangeEventArgs>)args[0];
                return name == "get_PowerMode" ? (object)mode : name == "get_BatteryState" ? (object)BatteryStateInfo.High : null;
            })))
            using (Register(Fake<ITuning>.Of((name, args) =>
            {
                // Propose records the profile, sets its out state through args[1] and reports
                // success. Every other member except CurrentState returns null.
                if (name == "Propose") { proposed.Add((IProfile)args[0]); args[1] = state; return true; }
                return name == "get_CurrentState" ? state : null;
            })))
            using (Register<IProfileManager>(manager))
            using (Register<IProfileStore>(store))
            {
                IProfile battery = store.Save(new Profile(new ProfileID("Battery"), "Battery", new Dictionary<KnobID, ValueID> { { Turbo, new ValueID(0) } }));
                // The agent is created once the fakes are registered, and it reports the profile
                // the rule applied.
                var agent = new Agent();
                var rule = new ProfileRule(battery.ID);
                rule.AddCondition("PowerSource", "DC");
                manager.AddRule(rule);
                // Adding the rule while on AC proposes nothing.
                Assert.Empty(proposed);

                mode = PowerModeInfo.DC;
                // The mode variable is changed before the event is raised, because the manager may
                // read PowerMode again. Switching to DC activates the rule and proposes the
                // battery profile exactly once.
                powerModeChanged(null, new PowerModeChangeEventArgs(PowerModeInfo.AC, PowerModeInfo.DC));
                Assert.True(rule.ActiveState);
                Assert.Same(battery, Assert.Single(proposed));
                Assert.Same(battery, agent.AppliedProfile);

                var changes = new List<ProfileID>();
                manager.ProfileChanged += (s, e) => changes.Add(e.NewProfileID);
                mode = PowerModeInfo.AC;
                powerModeChanged(null, new PowerModeChangeEventArgs(PowerModeInfo.DC, PowerModeInfo.AC));
                // Back on AC, the manager reports a change to a null profile ID and proposes a
                // second, different profile, and the agent then has no applied profile.
                Assert.Equal(new ProfileID[] { null }, changes);
                Assert.Equal(2, proposed.Count);
                Assert.NotSame(battery, proposed[1]);
                Assert.Null(agent.AppliedProfile);
                agent.Dispose();
            }
        }
    }
}
