/*
 * Runs the test manager against the stress test executable built beside the library and checks its
 * events, its running instances and cancellation. NewManager registers a new metadata manager
 * before constructing the test manager and hooks both events. The handlers may run on other
 * threads, so the event list is locked, and a ManualResetEvent marks completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Testing;
using Intel.Utilities;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// The stress tests (026) run the stand-in PerfTuneStressTest.exe built beside PerfTune.dll.
    /// </summary>
    public class TestingTests
    {
        private static ITesting NewManager(List<EventArgs> events, ManualResetEvent completed)
        {
            IoC.RegisterInstance<IMetadataManager>(new MetadataManager());
            ITesting testing = new TestManager();
            testing.TestProgressChanged += (s, e) => { lock (events) events.Add(e); };
            testing.TestCompleted += (s, e) => { lock (events) events.Add(e); completed.Set(); };
            return testing;
        }

        [Fact]
        public void CpuStressTestReportsProgressAndPasses()
        {
            var events = new List<EventArgs>();
            var completed = new ManualResetEvent(false);
            ITesting testing = NewManager(events, completed);
            ITest cpu = testing.Tests.Single(t => t.ID == new TestID("CpuStressTest"));
            Assert.Equal("Processor Stress Test", cpu.Metadata["Name"]);

            // A run refused at configuration frees its user state and its test again.
            Assert.Throws<InvalidOperationException>(() => testing.TestAsync(cpu.ID, "cpu", TimeSpan.Zero, null));
            ITestStatus status = testing.TestAsync(cpu.ID, "cpu", TimeSpan.FromSeconds(6), null);
            Assert.Equal(new[] { "cpu" }, testing.RunningTestInstances);
            // The six-second run reports progress exactly once, between half way and the end, and
            // then completes.
            Assert.True(completed.WaitOne(20000));

            var progress = events.OfType<TestProgressChangedEventArgs>().Single();
            Assert.InRange(progress.ProgressPercentage, 50, 100);
            var done = events.OfType<TestCompletedEventArgs>().Single();
            Assert.True(done.Pass);
            Assert.Equal(TestState.Completed, status.State);
            Assert.Empty(testing.RunningTestInstances);
        }

        [Fact]
        public void CancelledMemoryStressTestReportsCancelled()
        {
            var events = new List<EventArgs>();
            var completed = new ManualResetEvent(false);
            ITesting testing = NewManager(events, completed);

            // A null user state is accepted. A second run of the same test is refused while the
            // first is active.
            ITestStatus status = testing.TestAsync(new TestID("MemoryStressTest"), null, TimeSpan.FromMinutes(1), null);
            Assert.Throws<InvalidOperationException>(() => testing.TestAsync(new TestID("MemoryStressTest"), null, TimeSpan.FromMinutes(1), null));
            // The pause gives the run time to start before it is cancelled.
            Thread.Sleep(500);
            testing.CancelAsync(status.UserState);
            Assert.True(completed.WaitOne(10000));

            var done = events.OfType<TestCompletedEventArgs>().Single();
            Assert.True(done.Cancelled);
            Assert.False(done.Pass);
            Assert.Equal(TestState.Canceled, testing.GetTestStatus(status.UserState).State);
            // The user state of a run that has ended cannot be cancelled again.
            Assert.Throws<InvalidOperationException>(() => testing.CancelAsync(status.UserState));

            // The ended run's user state does not cancel a newer run of the same test.
            completed.Reset();
            Thread.Sleep(500);
            testing.TestAsync(new TestID("MemoryStressTest"), "new", TimeSpan.FromMinutes(1), null);
            Assert.Throws<InvalidOperationException>(() => testing.CancelAsync(status.UserState));
            // Only the new run is listed, which shows the cancelled one is gone.
            Assert.Equal(new[] { "new" }, testing.RunningTestInstances);
            testing.CancelAsync("new");
            Assert.True(completed.WaitOne(10000));
        }
    }
}
