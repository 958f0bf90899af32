using System;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// A client-side sink for a server event: hand ServerDelegate to the server's event, and the
    /// server's call comes back over the client's channel to the handler given here.
    /// </summary>
    public class EventProxy<T> : MarshalByRefObject
    {
        private readonly EventHandler<T> m_Handler;

        public EventProxy(EventHandler<T> handler)
        {
            m_Handler = handler;
            ServerDelegate = OnServerEvent;
        }

        public EventHandler<T> ServerDelegate { get; private set; }

        /// <summary>
        /// Public, as remoting calls only public methods.
        /// </summary>
        public void OnServerEvent(object sender, T e)
        {
            m_Handler(sender, e);
        }

        /// <summary>
        /// The sink lives as long as the client, not a lease's time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
