/*
 * Checks that remoting clients get consecutive numbers and that equality and hash codes follow
 * that number. Both clients wrap the same sink yet are unequal, so a client's identity comes from
 * its number alone.
 */
using System;
using Intel.PerfTune.RemotingServer;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    public class RemotingClientTests
    {
        private class Sink : MarshalByRefObject { }

        [Fact]
        public void ClientsAreNumberedInOrderAndEqualByNumber()
        {
            var sink = new Sink();
            var first = new RemotingClient(sink, true);
            var second = new RemotingClient(sink, false);

            Assert.Equal(first.ClientNumber + 1, second.ClientNumber);
            Assert.NotEqual(first, second);
            // The hash code is the client number itself.
            Assert.Equal(first.ClientNumber, first.GetHashCode());
            Assert.False(first.Equals(null));
            Assert.False(first.Equals(sink));
            Assert.False(first.Disconnected);
        }
    }
}
