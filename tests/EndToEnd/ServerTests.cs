/*
 * Exercises the server through a remote client: each test takes the IService from ServerFixture
 * and checks one area, namely monitors, the profile store, stress testing or tuning. The tests
 * that listen for server events wrap a lambda in an EventProxy, subscribe its ServerDelegate and
 * wait on a ManualResetEvent that the lambda sets. They unsubscribe in a finally block, so the
 * shared server keeps no handler once the test ends. The tests that change server data put it back
 * afterwards: the profile is deleted, and the voltage is set again to 1.2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Intel.PerfTune.RemotingBoundary2;
using Xunit;

namespace Intel.SELRITIA.Tests.EndToEnd
{
    /// <summary>
    /// A client connected through PerfTuneChannel to the real server on the stand-in board.
    /// </summary>
    public class ServerTests
    {
        [Fact]
        public void ClientReadsMonitorsOfTheStartedServer()
        {
            // The first access starts the server, and every test in the run then uses that one
            // instance, so state left by one test is seen by the others.
            IService service = ServerFixture.Service;
            Assert.True(service.Initialized);
            Assert.Empty(service.InitializationErrors);
            Assert.False(string.IsNullOrEmpty(service.Metadata["Instance"]));

            IList<IMonitor> monitors = service.Monitoring.Monitors;
            MonitorID fan = new MonitorID("CPU_FAN_SPEED_MONITOR");
            Assert.Contains(monitors, m => m.ID.Equals(fan));

            // Asks for one known id and one unknown id in a single call; the unknown id is left
            // out of the answer rather than making the call fail.
            MonitorEventArgs values = service.Monitoring.GetMonitorValues(new List<MonitorID> { fan, new MonitorID("NO_SUCH_MONITOR") });
            Assert.True(values.Values[fan].ID.Normalized > 0m);
            Assert.False(values.Values.ContainsKey(new MonitorID("NO_SUCH_MONITOR")));
        }

        [Fact]
        public void ClientSavesAndLoadsAProfile()
        {
            IProfileStore store = ServerFixture.Service.ProfileStore;
            var values = new Dictionary<KnobID, ValueID> { { new KnobID("CPUCoreVoltage"), new ValueID(1.225m) } };
            // The ID is read from the profile that Save returns, and that ID is used for the
            // lookup and the check below.
            IProfile saved = store.Save(new Profile(new ProfileID("Remote"), "Remote preset", values));
            Assert.NotNull(saved.ID);
            IProfile loaded = store.Profiles[saved.ID];
            Assert.Equal("Remote preset", loaded.Name);
            Assert.Equal(new ValueID(1.225m), loaded.Values[new KnobID("CPUCoreVoltage")]);
            // Deleting the profile and then checking that its key is gone leaves the shared store
            // as it was before the test.
            store.Delete(loaded);
            Assert.False(store.Profiles.ContainsKey(saved.ID));
        }

        [Fact]
        public void ClientRunsAStressTestAndHearsItComplete()
        {
            ITesting testing = ServerFixture.Service.Testing;
            var completed = new ManualResetEvent(false);
            TestCompletedEventArgs result = null;
            // The lambda stores the arguments before it sets the event, so result is assigned by
            // the time WaitOne returns true.
            var proxy = new EventProxy<TestCompletedEventArgs>((s, e) => { result = e; completed.Set(); });
            testing.TestCompleted += proxy.ServerDelegate;
            try
            {
                testing.TestAsync(new TestID("CpuStressTest"), "remote", TimeSpan.FromSeconds(2), null);
                // Waits twenty seconds for a test that runs two; if the wait times out, this
                // assertion fails before the null result is read.
                Assert.True(completed.WaitOne(20000));
                Assert.True(result.Pass);
            }
            finally
            {
                testing.TestCompleted -= proxy.ServerDelegate;
            }
        }

        [Fact]
        public void ClientTunesOverTheChannelAndHearsTheChange()
        {
            ITuning tuning = ServerFixture.Service.Tuning;
            var changed = new ManualResetEvent(false);
            IState heard = null;
            var proxy = new EventProxy<ActiveStateChangedEventArgs>((s, e) => { heard = e.CurrentState; changed.Set(); });
            tuning.ActiveStateChanged += proxy.ServerDelegate;
            try
            {
                IState state;
                // Propose returns whether the values were accepted; the new state is expected to
                // arrive through ActiveStateChanged only after Activate.
                Assert.True(tuning.Propose(new Dictionary<KnobID, ValueID> { { new KnobID("CPUCoreVoltage"), new ValueID(1.225m) } }, out state));
                tuning.Activate();
                Assert.True(changed.WaitOne(10000));
                Assert.Equal(1.225m, heard.Knobs[new KnobID("CPUCoreVoltage")].Values.Active.ID.Normalized);
                // Sets the voltage back to 1.2 so that later tests see the server's earlier value;
                // the event for this second change is not waited for.
                Assert.True(tuning.Propose(new Dictionary<KnobID, ValueID> { { new KnobID("CPUCoreVoltage"), new ValueID(1.2m) } }, out state));
                tuning.Activate();
            }
            finally
            {
                tuning.ActiveStateChanged -= proxy.ServerDelegate;
            }
        }
    }
}
