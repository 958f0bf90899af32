/*
 * Drives the transaction manager over the shared plugin manager: proposing, activating,
 * discarding, rebooting and running auto-tune scripts. The constructor registers the test script
 * metadata only while Init runs, then registers a default metadata manager again. xUnit builds a
 * new instance for each test and calls Dispose afterwards. Dispose discards any proposal and sets
 * the core voltage to 1.2 V and the one-core ratio to 22, so every test starts from the same
 * board. Completion and progress are captured in fields, and the progress list is locked because
 * other threads fill it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BiosAccessLib;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.Plugins;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Testing;
using Intel.PerfTune.Tuning;
using Intel.PerfTune.VirtualDevices;
using Intel.PerfTune.Watchdog;
using Intel.Utilities;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// The transaction manager (027) over the plugin manager's knobs on the stand-in board, with
    /// the auto-tune script of autotune-test.xml (the shipped one where a step needs a reboot).
    /// </summary>
    public class TransactionManagerTests : IDisposable
    {
        private static readonly KnobID Voltage = new KnobID("CPUCoreVoltage");
        private static readonly KnobID Ratio = new KnobID("MaxTurboRatio1Core");
        private readonly TransactionManager m_Tuning = new TransactionManager();
        private readonly List<AutoTuneProgressChangedEventArgs> m_Progress = new List<AutoTuneProgressChangedEventArgs>();
        private readonly ManualResetEvent m_Completed = new ManualResetEvent(false);
        /// <summary>
        /// Set by the completion handler before m_Completed is signalled, so it is read only after
        /// that wait.
        /// </summary>
        private AutoTuneCompletedEventArgs m_Result;

        public TransactionManagerTests()
        {
            IoC.RegisterInstance<IPluginManager>(PluginManagerTests.Plugins.Value);
            // The script path is built from the test assembly's own location, in a Server folder
            // beside it.
            string dir = Path.GetDirectoryName(new Uri(typeof(TransactionManagerTests).Assembly.CodeBase).LocalPath);
            IoC.RegisterInstance<IMetadataManager>(new MetadataManager(Path.Combine(dir, "Server", "autotune-test.xml")));
            m_Tuning.Init();
            IoC.RegisterInstance<IMetadataManager>(new MetadataManager());
            m_Tuning.AutoTuneProgressChanged += (s, e) => { lock (m_Progress) m_Progress.Add(e); };
            m_Tuning.AutoTuneCompleted += (s, e) => { m_Result = e; m_Completed.Set(); };
        }

        public void Dispose()
        {
            // the board as the other tests expect it
            IState state;
            // Discard drops anything the test left proposed. The restoring proposal must succeed,
            // or the next test would start from a different board.
            m_Tuning.Discard(out state);
            Assert.True(m_Tuning.Propose(new Dictionary<KnobID, ValueID> { { Voltage, new ValueID(1.2f) }, { Ratio, new ValueID(22f) } }, out state));
            m_Tuning.Activate();
        }

        private static float BoardVoltage()
        {
            // Reads the voltage straight from the virtual device, independent of the transaction
            // manager's state.
            return (float)VirtualDeviceTests.Send(r => new VirtualDeviceReadCommand(ItemId.CPU_VOLTAGE, r)).Item2;
        }

        [Fact]
        public void ProposedMultiplierAndVoltageReachTheBoardAndCurrentState()
        {
            var changes = new List<ActiveStateChangedEventArgs>();
            m_Tuning.ActiveStateChanged += (s, e) => changes.Add(e);
            IState proposed;
            Assert.True(m_Tuning.Propose(new Dictionary<KnobID, ValueID> { { Ratio, new ValueID(24m) }, { Voltage, new ValueID(1.25m) } }, out proposed));
            // The derived MaxTurboCPUSpeed equals 24 × 133.33, the ratio times the host clock
            // default, and the ratio change makes a reboot necessary.
            Assert.Equal(3199.92m, proposed.Knobs[new KnobID("MaxTurboCPUSpeed")].Values.Proposed.ID.Normalized);
            Assert.True(proposed.RebootRequired);

            m_Tuning.Activate();
            Assert.Equal(1.25f, BoardVoltage());
            // nextBoot starts at 0, so reading 2 proves that Activate wrote the next-boot setting.
            ushort nextBoot = 0;
            new BiosSettingControlClass().ReadSettingForNextBoot(29, ref nextBoot);
            Assert.Equal(2, nextBoot);
            // Activate raises ActiveStateChanged once. The voltage becomes active at once, while
            // the ratio is only committed and stays active at 22 until a reboot.
            IState current = Assert.Single(changes).CurrentState;
            Assert.Equal(1.25m, current.Knobs[Voltage].Values.Active.ID.Normalized);
            Assert.Null(current.Knobs[Voltage].Values.Proposed);
            Assert.Equal(24m, current.Knobs[Ratio].Values.Committed.ID.Normalized);
            Assert.Equal(22m, current.Knobs[Ratio].Values.Active.ID.Normalized);
            Assert.True(m_Tuning.CurrentState.RebootRequired);
        }

        [Fact]
        public void InvalidProposalIsRefusedAndDiscardDropsAProposal()
        {
            IState state;
            // Ratio 30 and PCI frequency 100 are both refused. The valid voltage in the same
            // proposal is not kept either, so the later Activate leaves the board at 1.2 V.
            var proposal = new Dictionary<KnobID, ValueID> { { Ratio, new ValueID(30m) }, { new KnobID("PCIFreq"), new ValueID(100m) }, { Voltage, new ValueID(1.225m) } };
            Assert.False(m_Tuning.Propose(proposal, out state));
            Assert.False(state.Valid);
            // Errors are keyed by knob, and sorting the keys gives a fixed order to compare.
            Assert.Equal(new[] { "PCIFreq", "MaxTurboRatio1Core" }, state.Errors.Keys.Select(k => k.ToString()).OrderByDescending(k => k));
            Assert.Null(state.Knobs[Voltage].Values.Proposed);
            m_Tuning.Activate();
            Assert.Equal(1.2f, BoardVoltage());

            Assert.True(m_Tuning.Propose(new Dictionary<KnobID, ValueID> { { Voltage, new ValueID(1.225m) } }, out state));
            // Discard clears an accepted proposal, so the following Activate changes nothing.
            m_Tuning.Discard(out state);
            Assert.Null(state.Knobs[Voltage].Values.Proposed);
            m_Tuning.Activate();
            Assert.Equal(1.2f, BoardVoltage());
        }

        [Fact]
        public void ProfileProposalAppliesItsValues()
        {
            IState state;
            // what the profile store's defaults hold: derived knobs and a voltage without a default are left out
            var defaults = new DefaultsProfile(m_Tuning.CurrentState.Knobs.ToDictionary(k => k.Key, k => k.Value.Values.Default.ID));
            // Both profile proposals succeed, and the voltage from the later one reaches the
            // board.
            Assert.True(m_Tuning.Propose(defaults, out state));
            Assert.True(m_Tuning.Propose(new Profile(new Dictionary<KnobID, ValueID> { { Voltage, new ValueID(1.225m) } }), out state));
            m_Tuning.Activate();
            Assert.Equal(1.225f, BoardVoltage());
            // ToProfile turns the current state back into a profile that holds the applied
            // voltage.
            Assert.Equal(1.225m, m_Tuning.CurrentState.ToProfile().Values[Voltage].Normalized);
        }

        /// <summary>A watchdog that can be armed for the next boot; it notes the committed 1-core ratio then.</summary>
        private sealed class BootWatchdog : IWatchdog
        {
            /// <summary>
            /// Starts at the maximum, so a different value shows that EnableOnNextBoot ran and
            /// wrote the setting.
            /// </summary>
            public ushort CommittedWhenArmed = ushort.MaxValue;

            public WatchdogStatus Status { get { return WatchdogStatus.Initialized; } }

            public bool BootSupport { get { return true; } }

            public void Init() { }

            public void RegisterWatchdogTimerObject(object obj, WatchDogTimerPingDelegate pingDelegate) { }

            public void RegisterWatchdogTimerObject(object obj) { }

            public void UnregisterWatchdogTimerObject(object obj) { }

            public void ForceWatchdogTimerStop() { }

            public void EnableOnNextBoot()
            {
                // Reads the next-boot setting at the moment of arming, so the test sees what was
                // committed before the watchdog was armed.
                new BiosSettingControlClass().ReadSettingForNextBoot(29, ref CommittedWhenArmed);
            }
        }

        [Fact]
        public void RebootCommitsArmsTheWatchdogAndThenAsksForTheRestart()
        {
            var watchdog = new BootWatchdog();
            using (ProfileTests.Register<IWatchdog>(watchdog))
            {
                IState state;
                Assert.True(m_Tuning.Propose(new Dictionary<KnobID, ValueID> { { Ratio, new ValueID(23m) } }, out state));

                // the restart request comes last; under Mono (no WMI) it fails and is only logged
                m_Tuning.Reboot();
                Assert.Equal(1, watchdog.CommittedWhenArmed);
                Assert.Equal(23m, m_Tuning.CurrentState.Knobs[Ratio].Values.Committed.ID.Normalized);
            }
        }

        /// <summary>Stress tests that end at once, passing but for the second run.</summary>
        private sealed class SecondRunFails : ITesting
        {
            /// <summary>
            /// Counts the runs across the whole auto-tune, so only the second run fails.
            /// </summary>
            private int m_Runs;

            public IList<ITest> Tests { get { return new List<ITest>(); } }

            public IList<string> ActiveTestInstances { get { return new List<string>(); } }

            public IList<string> RunningTestInstances { get { return new List<string>(); } }

            public event EventHandler<TestCompletedEventArgs> TestCompleted;

            public event EventHandler<TestProgressChangedEventArgs> TestProgressChanged;

            public ITestStatus TestAsync(TestID test, string userState, TimeSpan? runTime, IDictionary<ParamID, ValueID> config)
            {
                // Every run passes except the second. The completion is raised on the thread pool,
                // so it arrives separately from the call, and no status is returned.
                var done = new TestCompletedEventArgs(test, userState, ++m_Runs != 2, null, false);
                ThreadPool.QueueUserWorkItem(s => TestCompleted(this, done));
                return null;
            }

            public ITestStatus GetTestStatus(string userState) { return null; }

            public void CancelAsync(string userState) { }
        }

        [Fact]
        public void AutoTuneStepsBackAfterAFailingStressStep()
        {
            // The script's stress steps use this registered test manager.
            IoC.RegisterInstance<ITesting>(new SecondRunFails());
            AutoTuneID script = m_Tuning.AutoTuneScripts.Single().ID;
            // The preview of the test script lists a single stage.
            Assert.Equal(new[] { "Core voltage" }, m_Tuning.PreviewAutoTune(script, new TuningTimeID("Short"), new VoltageSpecID("WithinSpec"), null).Stages);

            // 1.225 V passes on the first run and 1.250 V fails on the second, so the voltage
            // steps back to 1.225 V and the run still counts as succeeded.
            m_Tuning.AutoTuneAsync(script, new TuningTimeID("Short"), new VoltageSpecID("WithinSpec"), null);
            Assert.Equal(script, m_Tuning.RunningAutoTune);
            Assert.True(m_Completed.WaitOne(10000));

            Assert.Equal(AutoTuneResultStatus.Succeeded, m_Result.Status);
            Assert.Equal(1.225f, BoardVoltage());
            Assert.Contains(m_Result.Log, l => l.Text == "CPUCoreVoltage at 1.250 V failed the CpuStressTest; stepped back to 1.225 V");
            // Progress holds the start plus one entry for each tested step. AutoTuneProgress keeps
            // the same three entries after completion.
            Assert.Equal(new[] { "Starting", "Testing CPUCoreVoltage at 1.225 V", "Testing CPUCoreVoltage at 1.250 V" }, m_Progress.Select(p => p.CurrentTaskDescription));
            Assert.Equal(3, m_Tuning.AutoTuneProgress.Count);
            Assert.Null(m_Tuning.RunningAutoTune);
            Assert.Same(m_Result, m_Tuning.AutoTuneCompletion);
        }

        [Fact]
        public void CancelStopsTheAutoTuneAndItsStressTest()
        {
            // A real test manager keeps the stress step running long enough to be cancelled.
            IoC.RegisterInstance<ITesting>(new TestManager());
            m_Tuning.AutoTuneAsync(new AutoTuneID("Test"), new TuningTimeID("Long"), new VoltageSpecID("WithinSpec"), null);
            // A second auto-tune is refused while one runs.
            Assert.Throws<InvalidOperationException>(() => m_Tuning.AutoTuneAsync(new AutoTuneID("Test"), new TuningTimeID("Long"), new VoltageSpecID("WithinSpec"), null));
            Thread.Sleep(1000);
            m_Tuning.CancelAutoTuneAsync();
            Assert.True(m_Completed.WaitOne(10000));

            Assert.Equal(AutoTuneResultStatus.Cancelled, m_Result.Status);
            // The cancellation line is second to last in the log, and the voltage is back at its
            // starting 1.200 V.
            Assert.Equal("Cancelled; CPUCoreVoltage back to 1.200 V", m_Result.Log[m_Result.Log.Count - 2].Text);
            Assert.Equal(1.2f, BoardVoltage());
        }

        [Fact]
        public void AnAutoTuneWaitingForARebootResumesWhenTheServerStartsAgain()
        {
            // the shipped script: its turbo ratio stage needs a reboot
            IoC.RegisterInstance<ITesting>(new SecondRunFails());
            // This manager plays the server before the reboot. It runs the script until a step
            // reports that it is waiting for a reboot.
            var before = new TransactionManager();
            var waiting = new ManualResetEvent(false);
            before.AutoTuneProgressChanged += (s, e) => { if (e.CurrentTaskDescription == "Waiting for a reboot") waiting.Set(); };
            before.Init();
            before.AutoTuneAsync(new AutoTuneID("PerformanceAutoTune"), new TuningTimeID("Quick"), new VoltageSpecID("WithinSpec"), null);
            Assert.True(waiting.WaitOne(10000));

            // this process's stand-in BIOS still boots at 22x: the resumed step fails to boot
            var after = new TransactionManager();
            after.AutoTuneCompleted += (s, e) => { m_Result = e; m_Completed.Set(); };
            after.Init();
            Assert.True(m_Completed.WaitOne(10000));

            Assert.Equal(AutoTuneResultStatus.Succeeded, m_Result.Status);
            Assert.Contains(m_Result.Log, l => l.Text == "MaxTurboRatio1Core at 23x failed; stepped back to 22x");
            // nextBoot starts at 1, so reading 0 proves the next-boot setting was rewritten for
            // the step back.
            ushort nextBoot = 1;
            new BiosSettingControlClass().ReadSettingForNextBoot(29, ref nextBoot);
            Assert.Equal(0, nextBoot);
            Assert.Null(after.RunningAutoTune);
            // After completion the session file under the base directory no longer exists.
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoTuneSession.bin")));
        }
    }
}
