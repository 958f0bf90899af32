/*
 * Tests three shared helpers. The first registers a type in the static IoC container, which every
 * test in the assembly shares, and checks how it is resolved. The second converts numbers between
 * the value types used for knobs. The third checks that `SafeRemotingEventingHandler` drops a
 * remoting subscriber once it stops answering.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Intel.PerfTune.CommonDefs;
using Intel.Utilities;
using Microsoft.Practices.Unity;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    public class UtilitiesTests
    {
        /// <summary>
        /// `InitCalls` lets the test count how often the container ran the injection method on an
        /// instance.
        /// </summary>
        public interface IComponent { int InitCalls { get; } }

        /// <summary>
        /// Nothing registers this interface, so resolving it shows what the container returns for
        /// an unknown type.
        /// </summary>
        public interface INeverRegistered { }

        public class Component : IComponent
        {
            public int InitCalls { get; private set; }

            /// <summary>
            /// Unity calls a method marked `[InjectionMethod]` after building the object, so one
            /// build raises `InitCalls` to 1.
            /// </summary>
            [InjectionMethod]
            public void Init() { InitCalls++; }
        }

        [Fact]
        public void IoCBuildsRegisteredTypeOnceRunningItsInjectionMethod()
        {
            IoC.RegisterType<IComponent, Component>();

            IComponent first = IoC.Resolve<IComponent>();
            Assert.IsType<Component>(first);
            Assert.Equal(1, first.InitCalls);
            // A second resolve gives back the same instance. `InitCalls` staying at 1 on the next
            // line shows that the cached object is not built or injected again.
            Assert.Same(first, IoC.Resolve<IComponent>());
            Assert.Equal(1, first.InitCalls);
            // An unregistered type resolves to null instead of throwing.
            Assert.Null(IoC.Resolve<INeverRegistered>());
        }

        [Fact]
        public void ConvertNumericIComparableConvertsBetweenKnobValueTypes()
        {
            Assert.Equal((byte)3, TypeHelperFunctions.ConvertNumericIComparable(typeof(byte), 3m));
            Assert.Equal((ushort)1200, TypeHelperFunctions.ConvertNumericIComparable(typeof(ushort), 1200f));
            // 133.5 is exactly representable as a float, so an exact equality check holds.
            Assert.Equal(133.5f, TypeHelperFunctions.ConvertNumericIComparable(typeof(float), 133.5));
            // A nonzero decimal converts to `true`.
            Assert.Equal(true, TypeHelperFunctions.ConvertNumericIComparable(typeof(bool), 1m));
            // An enum value is rebuilt from its decimal form, and the next line turns it back into
            // its underlying int.
            Assert.Equal(ThermalControlMode.HecetaTemperature, TypeHelperFunctions.ConvertNumericIComparable(typeof(ThermalControlMode), (decimal)ThermalControlMode.HecetaTemperature));
            Assert.Equal((int)ThermalControlMode.HecetaTemperature, TypeHelperFunctions.ConvertNumericIComparable(typeof(int), ThermalControlMode.HecetaTemperature));
            Assert.Null(TypeHelperFunctions.ConvertNumericIComparable(typeof(int), null));
            // 300 is above the byte maximum of 255, so the conversion throws instead of wrapping
            // to 44.
            Assert.Throws<OverflowException>(() => TypeHelperFunctions.ConvertNumericIComparable(typeof(byte), 300m));
        }

        /// <summary>
        /// Deriving from `MarshalByRefObject` lets the test publish this object on a TCP channel
        /// and reach it through a proxy; `Calls` counts the deliveries that arrive.
        /// </summary>
        public class Subscriber : MarshalByRefObject
        {
            public int Calls;

            public void OnEvent(object sender, EventArgs e) { Calls++; }
        }

        // Another class: Mono mis-invokes a local target of a method it has bound to a proxy.
        public class LocalSubscriber
        {
            public int Calls;

            public void OnEvent(object sender, EventArgs e) { Calls++; }
        }

        [Fact]
        public void SafeRemotingEventingHandlerDropsDeadSubscriberAndReachesTheOthers()
        {
            // Port 0 lets the OS pick a free port, and `bindTo` keeps the channel on the loopback
            // address.
            var channel = new TcpChannel(new Hashtable { { "port", 0 }, { "name", "events" }, { "bindTo", "127.0.0.1" } }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                var target = new Subscriber();
                RemotingServices.Marshal(target, "subscriber");
                // Connecting through the channel's own URL makes every call to `remote` go over
                // TCP, so disconnecting `target` makes those calls fail.
                var remote = (Subscriber)RemotingServices.Connect(typeof(Subscriber), channel.GetUrlsForUri("subscriber")[0]);
                var local = new LocalSubscriber();
                var handler = new SafeRemotingEventingHandler<EventArgs>();
                handler.EventHandler += remote.OnEvent;
                handler.EventHandler += local.OnEvent;

                // The first invoke reaches both subscribers. After `Disconnect`, the two later
                // invokes fail on the proxy but still reach `local`, so `target` ends at 1 call
                // and `local` at 3.
                handler.Invoke(null, EventArgs.Empty);
                RemotingServices.Disconnect(target);
                handler.Invoke(null, EventArgs.Empty);
                handler.Invoke(null, EventArgs.Empty);

                Assert.Equal(1, target.Calls);
                Assert.Equal(3, local.Calls);
                // The handler keeps its delegate in a non-public field. A single entry in its
                // invocation list means only the local subscriber is left.
                var field = typeof(SafeRemotingEventingHandler<EventArgs>).GetField("EventHandler", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Single(((Delegate)field.GetValue(handler)).GetInvocationList());
            }
            finally
            {
                // Unregistering releases the channel so later tests can register channels again.
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
