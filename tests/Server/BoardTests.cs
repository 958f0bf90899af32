/*
 * Tests the hardware layer against the board described by board.xml. DeviceDetection returns one
 * item object for each ItemId, or null when the board lacks that item. Run sends the item's
 * messages through a shared HardwareCommandProcessor and gathers the answers that come back
 * through callbacks, and Read passes those answers to GetValueFromData. Hw and Detection are
 * static, so every test works on the same board state. Tests on another board run in a new
 * AppDomain: OnBoard sets "Board.DataFile" before it creates an OtherBoard there and unloads the
 * domain afterwards. OnChangedBoard first saves an edited copy of board.xml to a temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Config;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.ServerUtilities.ProcessorDetails;
using Intel.PerfTune.ServerUtilities.XMP;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// The hardware layer (017, 022) on the stand-in board of stubs/Board/board.xml.
    /// </summary>
    public class BoardTests
    {
        /// <summary>
        /// One processor shared by every test in this domain.
        /// </summary>
        private static readonly HardwareCommandProcessor Hw = new HardwareCommandProcessor();
        /// <summary>
        /// Lazy builds the detection object once, on the first test that needs it.
        /// </summary>
        private static readonly Lazy<DeviceDetection> Detection = new Lazy<DeviceDetection>(() => new DeviceDetection(new PerfTuneConfig()));

        /// <summary>Sends an item's messages and waits for the answers, as the virtual devices do.</summary>
        internal static object Run(Func<HardwareCommandResponse, List<IHardwareCommandMessage>> build)
        {
            var answers = new Dictionary<IHardwareCommandMessage, object>();
            // The countdown can be created only after build returns, once the message count is
            // known; callbacks arrive only after SendMessages, which runs later.
            CountdownEvent left = null;
            var messages = build((sender, status, value, error) =>
            {
                // Each answer is stored under the message it belongs to. An error takes the place
                // of the value, and the lock keeps callbacks that arrive together from clashing.
                lock (answers) { answers[sender] = error ?? value; }
                left.Signal();
            });
            left = new CountdownEvent(messages.Count);
            Assert.True(Hw.SendMessages(messages));
            Assert.True(left.Wait(5000));
            // Answers are put back in message order, whatever order they arrived in.
            var values = messages.Select(m => answers[m]).ToArray();
            var failure = values.OfType<Exception>().FirstOrDefault();
            // The first error is thrown only once every message has answered.
            if (failure != null) throw failure;
            // A single answer is returned unwrapped and several are returned as an array;
            // GetValueFromData receives whichever form its item's messages produced.
            return values.Length == 1 ? values[0] : values;
        }

        private static T Read<T>(IItemData<T> item)
        {
            // Builds the read messages with no extra argument, runs them and turns the raw answer
            // into a value of type T.
            return item.GetValueFromData(Run(r => item.GetReadMessage(r, null)));
        }

        [Fact]
        public void DetectionFindsTheItemsTheBoardDescribes()
        {
            IItemData<float> clock, pcie, voltage, derived;
            IItemData<bool> bios;
            IItemData<ushort> fan;
            // Each lookup fills its out parameter, or sets it to null when the board does not have
            // the item, as the PCIe check below shows.
            Detection.Value.GetClockData(ItemId.HOST_CLOCK_FREQUENCY, out clock);
            Detection.Value.GetClockData(ItemId.PCIE_FREQUENCY, out pcie);
            Detection.Value.GetVoltageData(ItemId.CPU_VOLTAGE, out voltage);
            Detection.Value.GetBiosData(ItemId.ItemId_Core_DynamicL1, out bios);
            Detection.Value.GetThermalDataFanSpeed(ItemId.CPU_FAN_SPEED_MONITOR, out fan);
            Detection.Value.GetClockData(ItemId.SYSTEM_BUS_SPEED_MONITOR, out derived);

            Assert.Null(pcie);
            Assert.Equal(133.33f, Read(clock));
            Assert.Equal(1.20f, Read(voltage));
            Assert.False(Read(bios));
            // The BIOS item's default value is true while its current reading is false, so the two
            // are held apart.
            Assert.Equal((IComparable)true, bios.SystemDefaultValue);
            Assert.NotNull(fan);
            // The derived clock item sends no read messages. For PCI_FREQUENCY,
            // GetDerivedClockData gives the source item and a ratio of 0.75.
            Assert.Empty(derived.GetReadMessage(null, null));
            ItemId derivingItem; float ratio; int precision;
            Assert.True(Detection.Value.GetDerivedClockData(ItemId.PCI_FREQUENCY, out derivingItem, out ratio, out precision));
            Assert.Equal(0.75f, ratio);
        }

        [Fact]
        public void HecetaMonitorsReadTheChipsRegisters()
        {
            IItemData<ushort> fan, stoppedFan;
            IItemData<float> temperature, cpuVoltage, ioh, rail12;
            Detection.Value.GetThermalDataFanSpeed(ItemId.CPU_FAN_SPEED_MONITOR, out fan);
            Detection.Value.GetThermalDataFanSpeed(ItemId.MCH_FAN_SPEED_MONITOR, out stoppedFan);
            Detection.Value.GetThermalFloat(ItemId.MCH_TEMPERATURE_MONITOR, out temperature);
            Detection.Value.GetVoltageData(ItemId.PROC1_VOLTAGE_MONITOR, out cpuVoltage);
            Detection.Value.GetVoltageData(ItemId.IOH_VOLTAGE_MONITOR, out ioh);
            Detection.Value.GetVoltageData(ItemId.POS_12_VOLT_RAIL_MONITOR, out rail12);

            Assert.Equal(1500, Read(fan));             // tach count 0E10h
            Assert.Equal(0, Read(stoppedFan));         // tach FFFFh: not turning
            Assert.Equal(38f, Read(temperature));      // zone 3 register 27h
            Assert.Equal(77f, ((IMonitor<float>)temperature).NormalMax);   // zone 3 limit 69h = 45 + range 32 (61h)
            Assert.Equal(1.2f, Read(cpuVoltage), 3);   // Vccp input 21h = 66h of 3 V
            Assert.Equal(1.11f, Read(ioh), 3);         // 2.5 V input 20h = 55h of 3.33 V (IOH: the BIOS has an IOH voltage)
            Assert.Equal(12.11f, Read(rail12), 2);     // 12 V input 24h = C1h of 16 V
        }

        [Fact]
        public void AnAppliedSettingReadsBackChanged()
        {
            IItemData<float> clock;
            Detection.Value.GetClockData(ItemId.HOST_CLOCK_FREQUENCY, out clock);
            var setting = (ISettingItemData<float>)clock;

            // Run throws on any error answer, so finishing without an exception shows the apply
            // succeeded before the read-back.
            Run(r => setting.GetApplyMessage(150f, r, null));
            Assert.Equal(150f, Read(clock));
            // Sets the clock back to 133.33, because Hw and Detection are shared with the other
            // tests.
            Run(r => setting.GetApplyMessage(133.33f, r, null));
            Assert.Equal(133.33f, Read(clock));
            // A value of 145 is refused while the messages are being built, before anything is
            // sent, so the null callback is never used.
            Assert.Throws<ArgumentOutOfRangeException>(() => setting.GetApplyMessage(145f, null, null));

            IItemData<float> ratio;
            Detection.Value.GetProcessorData(ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO, out ratio);
            Assert.Equal(22f, Read(ratio));
            Run(r => ((ISettingItemData<float>)ratio).GetApplyMessage(24f, r, null));
            Assert.Equal(24f, Read(ratio));
        }

        [Fact]
        public void ProcessorDetailsComeFromCpuidAndMsrs()
        {
            // ProcessorDetails is static, so it reports the processor of the board loaded in the
            // current domain.
            Assert.Equal("Bloomfield", ProcessorDetails.Codename);
            Assert.Equal(0x1A, ProcessorDetails.Model);
            Assert.Equal(4, ProcessorDetails.CoreCount);
            Assert.Equal(8, ProcessorDetails.ThreadCount);
            Assert.True(ProcessorDetails.IsTurboModeSupported());
            Assert.True(ProcessorDetails.IsTurboModeRatioProgrammable());
            Assert.Equal(100, ProcessorDetails.TemperatureSensorBase);
            Assert.StartsWith("Intel(R) Core(TM) i7 CPU", ProcessorDetails.GetProcessorBrandString());
            Assert.Equal(16f, ProcessorDetails.GetMinimumUncoreMultiplier(8));
        }

        [Fact]
        public void XmpProfileTimingsComeFromTheSpd()
        {
            var xmp = new XmpSupport(false);
            xmp.Init();

            // The status has exactly these two flags, so only profile 1 is present; the last
            // assertion confirms that profile 2 is missing.
            Assert.Equal(XmpStatus.XmpMemoryFound | XmpStatus.Profile1, xmp.Status);
            // Reads one setting of profile 1 as a float.
            Func<XmpProfileSettings, float> profile = s => (float)xmp.Profiles[XmpSelection.Profile1].ProfileSettings[s].Profile.Value;
            Assert.Equal(1.25f, profile(XmpProfileSettings.tCKmin));
            Assert.Equal(10f, profile(XmpProfileSettings.tAA));
            Assert.Equal(30f, profile(XmpProfileSettings.tRASmin));
            Assert.Equal(1.65f, profile(XmpProfileSettings.MemoryVoltage), 3);
            Assert.False(xmp.Profiles.ContainsKey(XmpSelection.Profile2));
        }

        /// <summary>Runs in a domain of its own, on the board of other-board.xml.</summary>
        public class OtherBoard : MarshalByRefObject
        {
            /// <summary>
            /// OtherBoard derives from MarshalByRefObject, so its methods run inside the other
            /// domain on that domain's board, and only strings and arrays cross back.
            /// </summary>
            public string UncoreMultiplierRefusal()
            {
                try
                {
                    ProcessorDetails.GetMinimumUncoreMultiplier(8);
                    return null;
                }
                catch (Exception e)
                {
                    // Returns the message instead of throwing, so the caller compares text across
                    // the domain boundary.
                    return e.Message;
                }
            }

            public float[] AcpiReadings()
            {
                // Builds detection with a null config, unlike HecetaReadings, which passes a
                // PerfTuneConfig.
                var detection = new DeviceDetection(null);
                IItemData<float> temperature, voltage;
                IItemData<ushort> fan;
                detection.GetThermalFloat(ItemId.ICH_TEMPERATURE_MONITOR, out temperature);
                // Reads the second id of the voltage monitor block.
                detection.GetVoltageData(ItemId.RESERVED_MONITOR_VOLT_START + 1, out voltage);
                detection.GetThermalDataFanSpeed(ItemId.CPU_FAN_SPEED_MONITOR, out fan);
                // The fan reading is a ushort, widened here to fit into the float array.
                return new[] { Read(temperature), Read(voltage), Read(fan) };
            }

            public float[] HecetaReadings()
            {
                var detection = new DeviceDetection(new PerfTuneConfig());
                IItemData<float> cpuVoltage;
                IItemData<ushort> fan;
                detection.GetVoltageData(ItemId.PROC1_VOLTAGE_MONITOR, out cpuVoltage);
                detection.GetThermalDataFanSpeed(ItemId.RESERVED_MONITOR_FAN_SPEED_START + 2, out fan);
                // Also returns NormalMin, which the caller checks against the range it computes
                // from the config.
                return new[] { Read(cpuVoltage), ((IMonitor<float>)cpuVoltage).NormalMin, Read(fan) };
            }

            public object Derived(ItemId monitor)
            {
                // Runs VirtualDeviceTests.Read inside this domain, so the monitor is read on this
                // domain's board.
                return VirtualDeviceTests.Read(monitor);
            }
        }

        /// <summary>
        /// The folder of the test assembly, taken from its CodeBase URI.
        /// </summary>
        private static readonly string TestDir = Path.GetDirectoryName(new Uri(typeof(BoardTests).Assembly.CodeBase).LocalPath);

        private static void OnBoard(string boardFile, Action<OtherBoard> test)
        {
            // The new domain's ApplicationBase is the test folder, so it can load this test
            // assembly.
            var domain = AppDomain.CreateDomain("other board", null, new AppDomainSetup { ApplicationBase = TestDir });
            try
            {
                // The board file is set before any OtherBoard code runs in the new domain.
                domain.SetData("Board.DataFile", boardFile);
                test((OtherBoard)domain.CreateInstanceAndUnwrap(typeof(OtherBoard).Assembly.FullName, typeof(OtherBoard).FullName));
            }
            finally
            {
                // Unloading discards the other domain along with its static state, leaving this
                // domain's board unchanged.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>Runs the test on the stand-in board as changed by change.</summary>
        internal static void OnChangedBoard(Action<XDocument> change, Action<OtherBoard> test)
        {
            XDocument board = XDocument.Load(Path.Combine(TestDir, "board.xml"));
            // The change callback edits the loaded XML in memory before it is saved to a temporary
            // file.
            change(board);
            string file = Path.GetTempFileName();
            board.Save(file);
            try
            {
                OnBoard(file, test);
            }
            finally
            {
                File.Delete(file);
                // Also deletes a file with the ".nextboot" suffix next to the copy; File.Delete
                // does nothing if that file does not exist.
                File.Delete(file + ".nextboot");
            }
        }

        [Fact]
        public void ABoardWithoutHecetaOrASupportedProcessor()
        {
            // other-board.xml sits in the Server subfolder of the test folder.
            OnBoard(Path.Combine(TestDir, "Server", "other-board.xml"), other =>
            {
                Assert.Equal("GetMinimumUncoreMultiplier method is not supported on non-Nehalem processors", other.UncoreMultiplierRefusal());
                // The readings are temperature, the second voltage monitor and the CPU fan, in
                // that order.
                Assert.Equal(new[] { 47.5f, 11.9f, 2100f }, other.AcpiReadings());
            });
        }

        [Fact]
        public void HecetaStartsWhenTheFirmwareLacksTachometersOrTheCpuVoltageDevice()
        {
            // The stand-in board without tachometers 1 and 4 and without the CPU voltage setting device.
            OnChangedBoard(board =>
            {
                // Removes the tach elements whose n attribute is "1" or "4".
                board.Descendants("tach").Where(t => (string)t.Attribute("n") == "1" || (string)t.Attribute("n") == "4").Remove();
                board.Descendants("bios").Where(b => (string)b.Attribute("id") == "2").Remove();
            },
            // Vccp 66h of 3 V; its normal range is taken from the assumed 1.25 V target
            other => Assert.Equal(new[] { 1.2f, 1.25f * (1 - new PerfTuneConfig().ManualTune.DefaultVoltageWarningDynamicLowEndMargin), 1200f }, other.HecetaReadings()));
        }
    }
}
