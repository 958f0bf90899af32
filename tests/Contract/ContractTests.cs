/*
 * Checks that the remoting ID types compare by value, so that fresh instances, including ones that
 * have crossed a BinaryFormatter round trip, find their dictionary entries. It also checks that
 * ValueID reduces each constructor's argument to one decimal, Normalized, which equality and
 * hashing use.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Intel.PerfTune.RemotingBoundary2;
using Xunit;

namespace Intel.SELRITIA.Tests.Contract
{
    public class ContractTests
    {
        [Fact]
        public void IdsFindTheirEntriesWithFreshInstancesAfterCrossingTheWire()
        {
            var knobs = new Dictionary<KnobID, ValueID> { { new KnobID("TurboModeEnable"), new ValueID(1.25m) } };
            var monitors = new SortedDictionary<MonitorID, int> { { new MonitorID("B"), 2 }, { new MonitorID("A"), 1 } };

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, knobs);
            stream.Position = 0;
            // The deserialized keys are new objects, so the lookups below work only through value
            // equality and GetHashCode.
            var received = (Dictionary<KnobID, ValueID>)formatter.Deserialize(stream);

            Assert.Equal(new ValueID(1.25m), received[new KnobID("TurboModeEnable")]);
            // Key names are compared case-sensitively.
            Assert.False(received.ContainsKey(new KnobID("turbomodeenable")));
            Assert.True(new Dictionary<ProfileID, int> { { new ProfileID("Preset"), 1 } }.ContainsKey(new ProfileID("Preset")));
            // The SortedDictionary orders MonitorID "A" before "B", so its values come out as 1,
            // 2.
            Assert.Equal(new[] { 1, 2 }, monitors.Values);
            Assert.True(new MonitorID("A") == new MonitorID("A"));
            Assert.True(new KnobID("A") != null);
        }

        [Fact]
        public void ValueIDsCompareByTheirNormalizedNumberAcrossConstructorKinds()
        {
            Assert.True(new ValueID(5m) == new ValueID(5));
            Assert.True(new ValueID(5.0f).Equals(new ValueID("5")));
            // A true bool normalizes to 1, the same as 1.0m; false gives 0.
            Assert.True(new ValueID((decimal?)1.0m) == new ValueID(true));
            Assert.Equal(new ValueID(1.0m).GetHashCode(), new ValueID(true).GetHashCode());
            Assert.False(new ValueID(5m) == new ValueID(6));
            // The float 1.1f gives exactly 1.1m.
            Assert.Equal(1.1m, new ValueID(1.1f).Normalized);
            Assert.Equal(0m, new ValueID(false).Normalized);
            Assert.Equal(typeof(bool), new ValueID(false).NaturalType);
            // NaturalType follows the type given to KnobValue.
            Assert.Equal(typeof(byte), new KnobValue(typeof(byte), 3).ID.NaturalType);
        }
    }
}
