/*
 * Drives the client's model against the server in ServerFixture.Service as the UI does, checking
 * each effect on the server's knob state. Connect returns the TuningManager singleton, which the
 * tests also use as ITestingManager and IAutoTuneManager. Palette controls are ITuningObserver
 * objects subscribed under a knob name; the manager reads their Value and CategoryName to tell
 * which palettes are dirty and what to apply. The server is shared between tests, so each test
 * that changes knobs, presets or subscriptions undoes them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Intel.PerfTune.RemotingBoundary2;
using Intel.SELRITIA.Adapters;
using Intel.SELRITIA.Monitoring;
using Intel.SELRITIA.ServiceFactory;
using Intel.SELRITIA.Tuning;
using Xunit;
using ITestStatus = Intel.SELRITIA.Tuning.ITestStatus;

namespace Intel.SELRITIA.Tests.EndToEnd
{
    /// <summary>
    /// The client's model (SELRITIA.Core) driving the real server on the stand-in board, as the
    /// main window and its palettes drive it.
    /// </summary>
    public class ClientModelTests
    {
        private const string Palette = "MemoryPalette";
        private static readonly KnobID Xmp = new KnobID("XMP");

        /// <summary>
        /// A palette control: it shows one knob of its palette and takes the values it is told.
        /// </summary>
        private class Control : ITuningObserver
        {
            public string Name { get; set; }
            /// <summary>
            /// Controls belong to MemoryPalette unless they are given another category, so
            /// IsDirty(Palette) and Reset(Palette) cover the XMP control.
            /// </summary>
            public string CategoryName { get; set; } = Palette;
            public decimal? Value { get; set; }
            public void NotifyError(string s) { }
            public void Notify(IObservable o) { }
            /// <summary>
            /// The manager pushes values to the control through this method, which is how Reset
            /// sets control.Value back to 0.
            /// </summary>
            public void Notify(IObservable o, IList<IValue> valueList) { Value = valueList[0].Value; }
        }

        /// <summary>
        /// The service is returned as well so that tests can read the server's knob state directly
        /// and not only through the manager.
        /// </summary>
        private static TuningManager Connect(out IService service)
        {
            service = ServerFixture.Service;
            return TuningManager.GetInstance();
        }

        private static decimal Active(IService service)
        {
            // Reads the value in effect on the server, normalized; for example, 1 after XMP is
            // applied.
            return service.Tuning.CurrentState.Knobs[Xmp].Values.Active.ID.Normalized;
        }

        [Fact]
        public void ServiceFactoryConnectsToTheRunningServer()
        {
            IService service = ServerFixture.Service;
            SrvInitErrors errors = SrvInitErrors.Normal;

            Assert.True(ServiceFactory.ServiceFactory.Connect(ref errors));
            Assert.Equal(SrvInitErrors.Normal, errors);
            IService connected = ServiceFactory.ServiceFactory.GetInstance();
            Assert.True(connected.Initialized);
            // GetInstance returns the same object on each call.
            Assert.Same(connected, ServiceFactory.ServiceFactory.GetInstance());
        }

        [Fact]
        public void PaletteValuesAreAppliedToTheBoardAndResetToDefaults()
        {
            IService service;
            TuningManager tuning = Connect(out service);
            var control = new Control { Name = "XMP" };
            tuning.Subscribe("XMP", control);
            try
            {
                IList<ITuningValue> values = tuning.GetSupportedValues("XMP");
                Assert.Equal(new[] { 0m, 1m }, values.Select(v => v.Value));
                // The control starts at the server's value, so the palette is not dirty.
                control.Value = tuning.GetValue("XMP").Value;
                Assert.False(tuning.IsDirty(Palette));

                // A value that differs from the server's marks its palette as dirty.
                control.Value = 1m;
                Assert.True(tuning.IsDirty(Palette));
                tuning.Apply();
                Assert.Equal(1m, Active(service));
                Assert.False(tuning.IsDirty());

                // Resetting the palette sets the server's XMP back to its default, 0, and notifies
                // the control.
                tuning.Reset(Palette);
                Assert.Equal(0m, Active(service));
                Assert.Equal(0m, control.Value);

                control.Value = 1m;
                tuning.Apply();
                tuning.ResetAll();
                Assert.Equal(0m, Active(service));
            }
            finally
            {
                // Unsubscribing stops the singleton from holding this control for later tests.
                tuning.Unsubscribe("XMP", control);
            }
        }

        [Fact]
        public void PaletteRestoreLeavesAKnobWithoutADefaultAsItIs()
        {
            IService service;
            TuningManager tuning = Connect(out service);
            KnobID clockID = new KnobID("HostClockFrequency");
            // Both values are set before subscribing, so the first Apply sends them.
            var clock = new Control { Name = "HostClockFrequency", CategoryName = "ProcessorPalette", Value = 140m };
            var voltage = new Control { Name = "CPUCoreVoltage", CategoryName = "ProcessorPalette", Value = 1.225m };
            tuning.Subscribe("HostClockFrequency", clock);
            tuning.Subscribe("CPUCoreVoltage", voltage);
            try
            {
                tuning.Apply();
                // The applied host clock is only proposed, so it is checked through Proposed and
                // not Active.
                Assert.Equal(140m, service.Tuning.CurrentState.Knobs[clockID].Values.Proposed.ID.Normalized);

                // the host clock goes back to its default; the voltage (no default) is not proposed
                tuning.Reset("ProcessorPalette");
                IKnobValues clockValues = service.Tuning.CurrentState.Knobs[clockID].Values;
                // Either a proposal of the default remains or the default is already active, so
                // the test accepts either.
                Assert.Equal(133.33m, (clockValues.Proposed ?? clockValues.Active).ID.Normalized);
                Assert.Equal(1.225m, service.Tuning.CurrentState.Knobs[new KnobID("CPUCoreVoltage")].Values.Active.ID.Normalized);
            }
            finally
            {
                voltage.Value = 1.2m;
                // Applying in finally moves the voltage away from 1.225 so the shared server is
                // not left with this test's value.
                tuning.Apply();
                tuning.Unsubscribe("HostClockFrequency", clock);
                tuning.Unsubscribe("CPUCoreVoltage", voltage);
            }
        }

        [Fact]
        public void GaugeMonitorsCarryTheMetadataTheGaugesRead()
        {
            IService service;
            IObservable monitor = MonitorFactory.GetInstance(Connect(out service));

            // Each monitor value carries a Metadata dictionary, which the gauges read for units
            // and descriptions.
            IValue temperature = monitor.GetValue("CPU_CORE_TEMPERATURE_MONITOR");   // a TemperatureGauge's
            IValue voltage = monitor.GetValue("PROC1_VOLTAGE_MONITOR");              // a VoltageMeter's
            Assert.Equal("°C", temperature.Metadata["Units"]);
            Assert.Equal("Processor 1 Voltage", voltage.Metadata["Description"]);
            Assert.Equal(1.2m, voltage.Value);
        }

        [Fact]
        public void PresetsAreSavedLoadedAndRemoved()
        {
            IService service;
            TuningManager tuning = Connect(out service);
            var control = new Control { Name = "XMP", Value = 1m };
            tuning.Subscribe("XMP", control);
            try
            {
                tuning.Apply();
                // SetPreset stores the current settings and returns the name under which the
                // server's ProfileStore keeps them.
                string preset = tuning.SetPreset();
                tuning.ResetAll();
                Assert.Equal(0m, Active(service));

                tuning.LoadPreset(preset);
                Assert.Equal(1m, Active(service));

                tuning.RemovePreset(preset);
                Assert.False(service.ProfileStore.Profiles.ContainsKey(new ProfileID(preset)));
                // xUnit's Assert.Throws requires exactly Exception, not a subclass of it.
                Assert.Throws<Exception>(() => tuning.LoadPreset(preset));
            }
            finally
            {
                tuning.Unsubscribe("XMP", control);
                // ResetAll puts XMP back to 0 even if an assertion failed.
                tuning.ResetAll();
            }
        }

        [Fact]
        public void MonitorValuesReachASubscribedObserver()
        {
            IService service;
            IObservable monitor = MonitorFactory.GetInstance(Connect(out service));
            var delivered = new ManualResetEvent(false);
            decimal speed = 0;
            var observer = new ObserverCallbackAdapter("CPU fan", (o, values) => { speed = values[0].Value; delivered.Set(); });

            monitor.Subscribe("CPU_FAN_SPEED_MONITOR", observer);
            try
            {
                // Values arrive asynchronously, so the test waits up to 20 seconds for the first
                // one.
                Assert.True(delivered.WaitOne(20000));
                Assert.True(speed > 0);
            }
            finally
            {
                monitor.Unsubscribe("CPU_FAN_SPEED_MONITOR", observer);
            }
        }

        /// <summary>
        /// Statuses is locked because Notify may run on a server thread while the test reads the
        /// list; Ended is set on the Cancelled status.
        /// </summary>
        private class StressTestWindow : ITestingObserver
        {
            public readonly List<ITestStatus> Statuses = new List<ITestStatus>();
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);

            public void Notify(IObservable o, ITestStatus s)
            {
                lock (Statuses)
                {
                    Statuses.Add(s);
                }
                if (s.Status == TestStatusEnum.Cancelled)
                {
                    Ended.Set();
                }
            }
        }

        [Fact]
        public void AStressTestIsStartedAndStopped()
        {
            IService service;
            ITestingManager testing = Connect(out service);
            var window = new StressTestWindow();
            Assert.Contains(testing.Tests, t => t.ID == "MemoryStressTest");

            testing.Start(window, "MemoryStressTest", TimeSpan.FromMinutes(5), null);
            // Statuses[0] is read right after Start, so Start must deliver the Running status
            // before it returns.
            ITestStatus started = window.Statuses[0];
            Assert.Equal(TestStatusEnum.Running, started.Status);
            // UserState identifies the running instance, and Stop takes it back.
            Assert.Contains(started.UserState, testing.RunningTestInstances);

            testing.Stop(window, started.UserState);
            // Stopping ends in a Cancelled status, after which the instance is no longer listed as
            // running.
            Assert.True(window.Ended.WaitOne(20000));
            Assert.DoesNotContain(started.UserState, testing.RunningTestInstances);
        }

        private class AutoTuneMonitorWindow : IAutoTuneObserver
        {
            public IAutoTuneStatus Last;
            public readonly ManualResetEvent Waiting = new ManualResetEvent(false);
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);

            /// <summary>
            /// Waiting is set on the "Waiting for a reboot" step, and Ended on Canceled.
            /// </summary>
            public void Notify(IObservable o, IAutoTuneStatus s)
            {
                Last = s;
                if (s.CurrentTaskDescription == "Waiting for a reboot")
                {
                    Waiting.Set();
                }
                if (s.AutoTuneStatusEnum == AutoTuneStatusEnum.Canceled)
                {
                    Ended.Set();
                }
            }
        }

        [Fact]
        public void AnAutoTuneWaitsForTheRebootOfItsFirstStepAndIsStopped()
        {
            IService service;
            IAutoTuneManager autoTune = Connect(out service);
            KnobID ratio = new KnobID("MaxTurboRatio1Core");
            Assert.True(autoTune.IsEnabled);
            string script = autoTune.Scripts[0].ID;
            // With the Quick and WithinSpec choices, the script has a single stage.
            Assert.Equal(new[] { "1-core turbo ratio" }, autoTune.GetStageList(script, "Quick", "WithinSpec", null));
            var window = new AutoTuneMonitorWindow();

            autoTune.Start(window, script, "Quick", "WithinSpec", null);
            Assert.True(window.Waiting.WaitOne(20000));
            Assert.True(autoTune.IsRunning);
            // While it waits for the reboot, the first step has committed 23, one above the 22 it
            // is later reset to.
            Assert.Equal(23m, service.Tuning.CurrentState.Knobs[ratio].Values.Committed.ID.Normalized);

            autoTune.Stop();
            Assert.True(window.Ended.WaitOne(20000));
            Assert.False(autoTune.IsRunning);
            // The cancel message is the second-to-last log entry, and the committed ratio is back
            // at 22.
            Assert.Equal("Cancelled; MaxTurboRatio1Core back to 22x", window.Last.Log[window.Last.Log.Count - 2].Text);
            Assert.Equal(22m, service.Tuning.CurrentState.Knobs[ratio].Values.Committed.ID.Normalized);
        }
    }
}
