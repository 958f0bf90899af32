/*
 * Exercises the plugin manager shared by the whole run over the virtual device board: knob values,
 * monitors, validation, activation and the rules that mend a proposal. The Lazy field builds the
 * manager on first use, once every service is registered, and later tests reuse that one instance,
 * as the transaction manager tests do. Tests that need knobs it lacks build KnobData with Ratio.
 * They pass a State by reference to the resolvers, which write proposals and errors into it. The
 * voltage test and the derived-knob test put back what they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.Monitoring;
using Intel.PerfTune.Plugins;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.ServerUtilities;
using Intel.PerfTune.ServerUtilities.XMP;
using Intel.PerfTune.VirtualDevices;
using Intel.Utilities;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// The plugin manager (019) building the knobs (018) and monitors (009) from the metadata over
    /// the stand-in board.
    /// </summary>
    public class PluginManagerTests
    {
        /// <summary>
        /// The registrations must come before the manager is constructed and initialised. Because
        /// the Lazy runs this body at most once, registrations changed later do not reach this
        /// instance.
        /// </summary>
        internal static readonly Lazy<PluginManager> Plugins = new Lazy<PluginManager>(() =>
        {
            IoC.RegisterInstance<IMetadataManager>(new MetadataManager());
            // Uses the processor that the device tests share, so activation here changes the same
            // board that BoardVoltage and VirtualDeviceTests.Send read.
            IoC.RegisterInstance<IVirtualDeviceCommandProcessor>(VirtualDeviceTests.Vdcp.Value);
            IoC.RegisterType<IKnobConfigurator, KnobConfigurator>();
            IoC.RegisterType<IMonitorConfigurator, MonitorConfigurator>();
            IoC.RegisterInstance<IPlatformDetails>(new PlatformDetails());
            IoC.RegisterInstance<IXmpSupport>(new XmpSupport(false));
            var plugins = new PluginManager();
            plugins.Init();
            return plugins;
        });

        private static Knob Knob(string id)
        {
            return Plugins.Value.GetKnob(new KnobID(id));
        }

        private static State StateOf(IDictionary<KnobID, Knob> knobs)
        {
            return new State { Knobs = knobs.ToDictionary(k => k.Key, k => k.Value.Data), Valid = true };
        }

        [Fact]
        public void InitBuildsKnobsAndMonitorsFromMetadataAndBoard()
        {
            Knob voltage = Knob("CPUCoreVoltage");
            Assert.Equal("ProcessorPalette", voltage.Data.Configuration.Category.Path);
            // The core voltage has three steps, 1.20, 1.225 and 1.25 V, and the active value is
            // shown with three decimals and its unit.
            Assert.Equal(new[] { 1.20f, 1.225f, 1.25f }, voltage.Data.SupportedValues.Select(v => v.FloatValue));
            Assert.Equal(1.20f, voltage.Data.Active.FloatValue);
            Assert.Equal("1.200 V", voltage.Data.Active.Display);
            Assert.Equal(133.33f, Knob("HostClockFrequency").Data.Default.FloatValue);
            Assert.Equal(new[] { "None", "Profile 1" }, Knob("XMP").Data.SupportedValues.Select(v => v.Display));
            // Monitor IDs are collected across every monitor plugin, so the CPU fan monitor passes
            // whichever plugin supplies it.
            Assert.Contains(Plugins.Value.Monitors.SelectMany(m => m.AvailableMonitors.Keys), m => m.ID.Equals(new MonitorID("CPU_FAN_SPEED_MONITOR")));
            // The knob keeps the board item it drives, which is the same item the board read in
            // the activation test uses.
            Assert.Equal(new ItemId?(ItemId.CPU_VOLTAGE), (voltage as VanillaKnob).ID);

            // cooling: fan controllers matched to their zones and fans, and back
            var controller = Knob("FANCONTROLLER_01_DC_MIN").Data.Configuration.Properties;
            // A fan controller names its zones by category path and its fans by display name,
            // while a zone names its controllers by path. Both directions are checked, so a change
            // on either side of the matching shows up.
            Assert.Equal("CoolingPalette/CPU_DIE", controller["Zones"]);
            Assert.Equal("CPU Fan Speed", controller["Fans"]);
            Assert.Equal("CoolingPalette/FanController01", Knob("TEMP_CPU_DIE_ALLON").Data.Configuration.Properties["FanControllers"]);
        }

        [Fact]
        public void VdcpMonitorsAnswerTheIdsAskedFor()
        {
            // Single throws unless there is exactly one VdcpMonitorImpl among the monitor plugins.
            IMonitoringImpl vdcp = Plugins.Value.Monitors.OfType<VdcpMonitorImpl>().Single();
            var ids = new List<MonitorID> { new MonitorID("CPU_FAN_SPEED_MONITOR"), new MonitorID("MCH_TEMPERATURE_MONITOR") };
            var values = new Dictionary<MonitorID, ValueID>();
            // Values come back through the callback, possibly on other threads, so the dictionary
            // is locked. A countdown of two waits for both IDs before any value is read.
            var done = new System.Threading.CountdownEvent(2);
            Assert.True(vdcp.ReadMonitorValue(ids, (sender, id, value) => { lock (values) values[id] = value; done.Signal(); }));
            Assert.True(done.Wait(10000));
            // The temperature must be exactly 38. The fan speed only has to be above zero.
            Assert.Equal(38m, values[ids[1]].Normalized);
            Assert.True(values[ids[0]].Normalized > 0m);
            // An ID no monitor knows makes the call return false.
            Assert.False(vdcp.ReadMonitorValue(new List<MonitorID> { new MonitorID("NO_SUCH_MONITOR") }, (s, i, v) => { }));
        }

        [Fact]
        public void ProposedValueIsValidatedThenAppliedToTheBoard()
        {
            Knob voltage = Knob("CPUCoreVoltage");
            KnobValue higher = voltage.Data.SupportedValues.Last();
            // 9.99 V is not one of the three steps, so validation refuses it.
            Assert.False(voltage.Validate(new ValueID(9.99f)));
            Assert.True(voltage.Validate(higher.ID));

            // The steps run in the order Propose, Order, Activate. Order writes the knob's
            // activation order, here -2, into the state passed by reference.
            voltage.Propose(higher.ID);
            State state = StateOf(Plugins.Value.Knobs);
            voltage.Order(ref state);
            Assert.Equal(-2, state.Knobs[new KnobID("CPUCoreVoltage")].ActivationOrder);
            voltage.Activate(false);
            // The board is read back directly, which proves that Activate reached the device and
            // not only the knob's data.
            Assert.Equal(1.25f, (float)VirtualDeviceTests.Send(r => new VirtualDeviceReadCommand(ItemId.CPU_VOLTAGE, r)).Item2);

            // Goes back to the lowest step, 1.20 V, so later tests find the board as they expect
            // it.
            voltage.Propose(voltage.Data.SupportedValues.First().ID);
            voltage.Activate(false);
        }

        [Fact]
        public void CoolingModeKnobIsBuiltFromTheHecetaModeAndSwitchesIt()
        {
            Knob mode = Knob("THERMAL_MODE");
            Assert.IsType<CoolingModeKnob>(mode);
            Assert.Equal(new[] { 0m, 1m }, mode.Data.SupportedValues.Select(v => v.ID.Normalized));   // manual, automatic
            Assert.Equal(1m, mode.Data.Default.ID.Normalized);

            // each fan controller's configuration register (5Ch..5Eh) takes the mode
            var smbus = new SmbusAccessLib.SmbusControlClass();
            byte configuration;
            // Automatic is proposed first and manual last, so the controllers are left in manual
            // mode. Each pass checks that the masked register bits match the pattern exactly when
            // automatic was proposed.
            foreach (decimal value in new[] { 1m, 0m })
            {
                mode.Propose(new ValueID(value));
                mode.Activate(false);
                smbus.ByteRead(0x2E, 0x5E, out configuration);
                Assert.Equal(value == 1m, (configuration & 0xE8) == 0xC0);
            }
        }

        [Fact]
        public void DerivedKnobFollowsItsSource()
        {
            Knob host = Knob("HostClockFrequency");
            State state = StateOf(Plugins.Value.Knobs);
            // StateOf holds the live KnobData, so this proposal is the host clock knob's own. The
            // resolver is expected to turn a 140 source into a PCI frequency of 105, compared to
            // two decimals.
            state.Knobs[new KnobID("HostClockFrequency")].Proposed = host.Data.SupportedValues.Single(v => v.FloatValue == 140f);
            Knob("PCIFreq").ResolveDependencies(ref state);
            Assert.Equal(105f, Knob("PCIFreq").Data.Proposed.FloatValue, 2);
            // Clears both proposals so that later tests see no pending change on either knob.
            state.Knobs[new KnobID("HostClockFrequency")].Proposed = null;
            Knob("PCIFreq").Data.Proposed = null;
        }

        /// <summary>
        /// Builds float knob data outside the plugin manager, so a dependency test chooses exactly
        /// which steps exist and what is active.
        /// </summary>
        private static KnobData Ratio(string id, float active, params float[] supported)
        {
            var data = new KnobData { Configuration = new KnobConfiguration { ID = new KnobID(id) } };
            data.Active = new KnobValue(typeof(float), active);
            data.SupportedValues.AddRange(supported.Select(v => new KnobValue(typeof(float), v)));
            return data;
        }

        [Fact]
        public void XmpProfileProposesTheMemoryKnobsItNeeds()
        {
            Knob xmp = Knob("XMP");
            State state = StateOf(Plugins.Value.Knobs);
            // These memory knobs exist only in the state, not in the plugin manager, so the XMP
            // effect is seen without touching the board.
            foreach (var data in new[] { Ratio("tCL", 9f, 6f, 7f, 8f, 9f), Ratio("MemoryVoltage", 1.5f, 1.5f, 1.6f, 1.65f, 1.7f), Ratio("MemoryMultiplier", 8f, 8f, 10f, 12f, 14f) })
                state.Knobs.Add(data.Configuration.ID, data);

            // The last XMP value is Profile 1. The XMP knob's own proposal is cleared after
            // resolving, so later tests see it unproposed.
            xmp.Propose(xmp.Data.SupportedValues.Last().ID);
            xmp.ResolveDependencies(ref state);
            xmp.Data.Proposed = null;

            // DDR3-1600 8-8-8-24 at 1.65 V, over a 133 MHz reference clock
            Assert.Equal(8f, state.Knobs[new KnobID("tCL")].Proposed.FloatValue);
            Assert.Equal(1.65f, state.Knobs[new KnobID("MemoryVoltage")].Proposed.FloatValue);
            Assert.Equal(12f, state.Knobs[new KnobID("MemoryMultiplier")].Proposed.FloatValue);
        }

        [Fact]
        public void DependencyRulesMendOrRefuseAProposal()
        {
            // Memory has steps 6, 8 and 10, and uncore has steps 16 to 22. With memory at 10, the
            // first case expects uncore to follow to 20.
            var memory = Ratio("MemoryMultiplier", 8f, 6f, 8f, 10f);
            var uncore = Ratio("UncoreMultiplier", 16f, 16f, 18f, 20f, 22f);
            var state = new State { Valid = true };
            state.Knobs.Add(memory.Configuration.ID, memory);
            state.Knobs.Add(uncore.Configuration.ID, uncore);

            // only memory asked for: uncore follows it
            memory.Proposed = memory.SupportedValues.Last();
            // LastProposal names the knobs the user asked for. A knob outside it may be moved to
            // follow. Knobs inside it are kept, and an inconsistency between them becomes an error
            // on each knob.
            state.LastProposal = new Dictionary<KnobID, ValueID> { { memory.Configuration.ID, memory.Proposed.ID } };
            DependencyConfigurator.ResolveMemoryAndUncore(ref state);
            Assert.True(state.Valid);
            Assert.Equal(20f, uncore.Proposed.FloatValue);

            // both asked for and inconsistent: refused with each knob's error
            uncore.Proposed = uncore.SupportedValues.First();
            state.LastProposal.Add(uncore.Configuration.ID, uncore.Proposed.ID);
            DependencyConfigurator.ResolveMemoryAndUncore(ref state);
            Assert.False(state.Valid);
            Assert.Contains("MemoryMultiplier", state.Errors[memory.Configuration.ID]);
            Assert.Contains("UncoreMultiplier", state.Errors[uncore.Configuration.ID]);

            // a turbo ratio above the one of fewer cores raises that one
            var one = Ratio("MaxTurboRatio1Core", 22f, 20f, 21f, 22f, 23f, 24f);
            var two = Ratio("MaxTurboRatio2Core", 21f, 20f, 21f, 22f, 23f, 24f);
            state = new State { Valid = true };
            state.Knobs.Add(one.Configuration.ID, one);
            state.Knobs.Add(two.Configuration.ID, two);
            two.Proposed = two.SupportedValues.Last();
            state.LastProposal = new Dictionary<KnobID, ValueID> { { two.Configuration.ID, two.Proposed.ID } };
            DependencyConfigurator.ResolveMaxTurboRatios(ref state);
            Assert.Equal(24f, one.Proposed.FloatValue);
        }
    }
}
