using System;
using System.Diagnostics;

namespace Intel.Utilities
{
    /// <summary>
    /// An event whose subscribers may be remote. Invoke calls each subscriber in turn; one that
    /// fails (its client has gone away, so the remoting call throws) is dropped from the event,
    /// and the others are still called.
    /// </summary>
    public class SafeRemotingEventingHandler<T> where T : EventArgs
    {
        public event EventHandler<T> EventHandler;

        public void Invoke(object sender, T args)
        {
            EventHandler<T> handlers = EventHandler;
            if (handlers == null)
            {
                return;
            }
            foreach (EventHandler<T> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(sender, args);
                }
                catch (Exception ex)
                {
                    EventHandler -= handler;
                    ExceptionHandling.Log(EventLogEntryType.Warning, "Dropped an event subscriber that could not be reached.", ex);
                }
            }
        }
    }
}
