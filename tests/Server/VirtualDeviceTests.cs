/*
 * Drives the virtual-device command processor against a simulated board. A single processor is
 * created lazily and shared by every test. `Send` builds a command around a callback, sends it and
 * blocks until the answer arrives, and `Read` adds a check for `NoError`. The tests cover
 * initialising and reading items, applying and committing values, items the board lacks, and
 * clocks derived from other clocks. Tests that change a board value set it back afterwards,
 * because later tests read the same processor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Config;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.VirtualDevices;
using Intel.PlatformDetection;
using Intel.Utilities;
using Xunit;

// The server tests share one simulated board and one IoC container: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// The virtual-device command processor (024) on the stand-in board.
    /// </summary>
    public class VirtualDeviceTests
    {
        /// <summary>
        /// The platform detection instance is registered in IoC inside the same one-time factory,
        /// before the processor is built. This happens once, on first use of `Vdcp.Value`.
        /// </summary>
        internal static readonly Lazy<VirtualDeviceCommandProcessor> Vdcp = new Lazy<VirtualDeviceCommandProcessor>(() =>
        {
            IoC.RegisterInstance<IPlatformDetection>(new PlatformDetection.PlatformDetection());
            return new VirtualDeviceCommandProcessor(new PerfTuneConfig());
        });

        /// <summary>Sends one command and waits for its answer: (status, value).</summary>
        internal static Tuple<ErrorTypes, object> Send(Func<VirtualDeviceResponse, BaseVirtualDeviceCommandMessage> build)
        {
            // The callback runs on another thread. `answer` is read only after `WaitOne` returns
            // true, and `done.Set()` runs after `answer` is assigned.
            Tuple<ErrorTypes, object> answer = null;
            var done = new ManualResetEvent(false);
            // Of the callback's six arguments, only the status and the value are kept.
            var cmd = build((s, e, i, status, value, errors) => { answer = Tuple.Create(status, value); done.Set(); });
            Vdcp.Value.AddErrorInfo(cmd.IdOfEvent);
            Assert.True(Vdcp.Value.SendMessage(cmd));
            // A missing answer fails the test after 10 seconds instead of blocking the run.
            Assert.True(done.WaitOne(10000));
            return answer;
        }

        internal static object Read(ItemId item)
        {
            // A status other than `NoError` fails the calling test here. Callers only get the
            // value.
            var answer = Send(r => new VirtualDeviceReadCommand(item, r));
            Assert.Equal(ErrorTypes.NoError, answer.Item1);
            return answer.Item2;
        }

        [Fact]
        public void InitThenReadGiveTheBoardsValues()
        {
            foreach (ItemId item in new[] { ItemId.HOST_CLOCK_FREQUENCY, ItemId.CPU_VOLTAGE, ItemId.CPU_FAN_SPEED_MONITOR })
            {
                // Every item is initialised before it is read. The init answer carries the item's
                // `IItemData`.
                var init = Send(r => new VirtualDeviceInitCommand(item, r));
                Assert.IsAssignableFrom<IItemData>(init.Item2);
            }
            Assert.Equal(133.33f, Read(ItemId.HOST_CLOCK_FREQUENCY));
            Assert.Equal(1.20f, Read(ItemId.CPU_VOLTAGE));
            // The fan speed comes back as a `ushort` and is checked only for being positive.
            Assert.True((ushort)Read(ItemId.CPU_FAN_SPEED_MONITOR) > 0);
        }

        [Fact]
        public void ApplyThenCommitChangeTheBoard()
        {
            Send(r => new VirtualDeviceInitCommand(ItemId.CPU_VOLTAGE, r));
            // Apply answers `true`, and the read that follows shows the new 1.25. The value is
            // then put back to 1.20 for the other tests.
            Assert.Equal(true, Send(r => new VirtualDeviceApplyCommand(ItemId.CPU_VOLTAGE, r, 1.25f)).Item2);
            Assert.Equal(1.25f, Read(ItemId.CPU_VOLTAGE));
            Assert.Equal(true, Send(r => new VirtualDeviceApplyCommand(ItemId.CPU_VOLTAGE, r, 1.20f)).Item2);
            Assert.Equal(1.20f, Read(ItemId.CPU_VOLTAGE));

            Send(r => new VirtualDeviceInitCommand(ItemId.HOST_CLOCK_FREQUENCY, r));
            // Commit follows the same pattern for the host clock. The closing commit sets it back
            // to 133.33 without checking the answer.
            Assert.Equal(true, Send(r => new VirtualDeviceCommitCommand(ItemId.HOST_CLOCK_FREQUENCY, r, 140f)).Item2);
            Assert.Equal(140f, Read(ItemId.HOST_CLOCK_FREQUENCY));
            Send(r => new VirtualDeviceCommitCommand(ItemId.HOST_CLOCK_FREQUENCY, r, 133.33f));
        }

        [Fact]
        public void ItemsTheBoardLacksAreReportedUnsupported()
        {
            var unsupported = new List<ItemId>();
            // The event can be raised on the processor's thread, so adding to the list is locked.
            VirtualDeviceUnsupportedResponse handler = id => { lock (unsupported) unsupported.Add(id); };
            Vdcp.Value.OnItemNotSupported += handler;
            try
            {
                // A null callback is passed because the test only watches `OnItemNotSupported`.
                Assert.True(Vdcp.Value.SendMessage(new VirtualDeviceInitCommand(ItemId.QPI_VOLTAGE, null)));
                // Polls for up to 100 × 50 ms = 5 seconds for the report.
                for (int i = 0; i < 100 && !unsupported.Contains(ItemId.QPI_VOLTAGE); i++) Thread.Sleep(50);
                Assert.Contains(ItemId.QPI_VOLTAGE, unsupported);
                Assert.False(Vdcp.Value.CheckDevicePresence(ItemId.QPI_VOLTAGE));
                // no virtual device offers it: refused at once
                Assert.False(Vdcp.Value.SendMessage(new VirtualDeviceInitCommand(ItemId.PCIE_FREQUENCY, null)));
            }
            finally
            {
                // Unsubscribing keeps this handler from collecting reports in later tests on the
                // shared processor.
                Vdcp.Value.OnItemNotSupported -= handler;
            }
        }

        [Fact]
        public void DerivedClocksAreComputedFromTheirSources()
        {
            float host = (float)Read(ItemId.HOST_CLOCK_FREQUENCY);
            // The system bus speed depends only on the host clock.
            Assert.Equal(new List<ItemId> { ItemId.HOST_CLOCK_FREQUENCY }, Vdcp.Value.GetDerivedItemDependencies(ItemId.SYSTEM_BUS_SPEED_MONITOR));
            // With the board's 133.33 this reads 533.32.
            Assert.Equal(host * 4, Read(ItemId.SYSTEM_BUS_SPEED_MONITOR));
            // 133.33 × 0.75 = 99.9975, which rounds to 100.0. The comparison is made to one
            // decimal place.
            Assert.Equal((float)Math.Round(host * 0.75f, 1), (float)Read(ItemId.PCI_FREQUENCY_MONITOR), 1);
            Assert.Contains(ItemId.SYSTEM_BUS_SPEED_MONITOR, Vdcp.Value.GetItemsDerivedFrom(ItemId.HOST_CLOCK_FREQUENCY));

            // A processor with turbo ratios for one to four cores only (BIOS settings 29 to 32).
            BoardTests.OnChangedBoard(board =>
            {
                // Settings 30, 31 and 32 get entry values 51 − id, that is 21, 20 and 19. Their
                // `default` and `atBoot` attributes are 0.
                for (int id = 30; id <= 32; id++)
                {
                    board.Root.Add(new XElement("bios", new XAttribute("id", id), new XAttribute("default", 0), new XAttribute("atBoot", 0),
                        new XElement("entry", new XAttribute("value", 51 - id), new XAttribute("type", 0))));
                }
            },
            other => Assert.Equal(22 * 133.33f, Convert.ToSingle(other.Derived(ItemId.MAX_TURBO_SPEED_MONITOR)), 1));
        }
    }
}
