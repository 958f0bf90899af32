using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BiosAccessLib;
using ChipsetAccessLib;
using Intel.PerfTune.CommonDefs;
using Intel.Utilities;
using SmbusAccessLib;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// The device manager: queues hardware command messages, runs them one at a time on its own
    /// thread against the driver objects, and lets each message answer its sender through
    /// RespondWithContextSwitch.
    /// </summary>
    public class HardwareCommandProcessor : IDisposable
    {
        private readonly Queue<BaseHardwareCommandMessage> m_Queue = new Queue<BaseHardwareCommandMessage>();
        private readonly object m_QueueLock = new object();
        private readonly Thread m_Worker;
        private bool m_Shutdown;

        // driver objects; a driver that cannot be opened stays null and its messages report
        // HardwareDeviceNotReady
        internal readonly MsrControl Msr;
        internal readonly SmbusControlClass Smbus;
        internal readonly ACPIThermalDevice Acpi;
        internal readonly IoControlClass Io;
        internal readonly BiosSettingControlClass Bios;

        public HardwareCommandProcessor()
        {
            Msr = _Open<MsrControl>(() => new MsrControlClass());
            Smbus = _Open(() => new SmbusControlClass());
            Acpi = _Open<ACPIThermalDevice>(() => new ACPIThermalDeviceClass());
            Io = _Open(() => new IoControlClass());
            Bios = _Open(() => new BiosSettingControlClass());

            m_Worker = new Thread(_ProcessQueue);
            m_Worker.IsBackground = true;
            m_Worker.Name = "HardwareCommandProcessor";
            m_Worker.Start();
        }

        private static T _Open<T>(Func<T> create) where T : class
        {
            try
            {
                return create();
            }
            catch (Exception e)
            {
                ExceptionHandling.Log(EventLogEntryType.Error, "Unable to open the hardware driver " + typeof(T).Name, e);
                return null;
            }
        }

        /// <summary>
        /// Queues a message; it runs after every message queued before it. False once the
        /// processor is shut down.
        /// </summary>
        public bool SendMessage(IHardwareCommandMessage message)
        {
            BaseHardwareCommandMessage hwMessage = message as BaseHardwareCommandMessage;
            if (hwMessage == null)
            {
                throw new ArgumentException("Not a hardware command message", "message");
            }
            lock (m_QueueLock)
            {
                if (m_Shutdown)
                {
                    return false;
                }
                hwMessage.Bind(this);
                m_Queue.Enqueue(hwMessage);
                Monitor.Pulse(m_QueueLock);
            }
            return true;
        }

        /// <summary>
        /// Queues each message of a list, in order.
        /// </summary>
        public bool SendMessages(IEnumerable<IHardwareCommandMessage> messages)
        {
            bool sent = true;
            foreach (IHardwareCommandMessage message in messages)
            {
                sent &= SendMessage(message);
            }
            return sent;
        }

        private void _ProcessQueue()
        {
            while (true)
            {
                BaseHardwareCommandMessage message;
                lock (m_QueueLock)
                {
                    while (m_Queue.Count == 0 && !m_Shutdown)
                    {
                        Monitor.Wait(m_QueueLock);
                    }
                    if (m_Queue.Count == 0)
                    {
                        return;
                    }
                    message = m_Queue.Dequeue();
                }
                try
                {
                    ((IHardwareCommandProcessor)message).ProcessHardwareCommand();
                }
                catch (Exception e)
                {
                    ExceptionHandling.Log(EventLogEntryType.Error, "Hardware command " + message.Id + " failed", e);
                }
            }
        }

        /// <summary>
        /// Stops taking messages; those already queued still run.
        /// </summary>
        public void Shutdown()
        {
            lock (m_QueueLock)
            {
                m_Shutdown = true;
                Monitor.Pulse(m_QueueLock);
            }
            if (Thread.CurrentThread != m_Worker)
            {
                m_Worker.Join();
            }
        }

        public void Dispose()
        {
            Shutdown();
        }

        /// <summary>
        /// Answers a message's sender on a pool thread, so that the sender's handler never runs on
        /// (or blocks) the hardware thread.
        /// </summary>
        public static void RespondWithContextSwitch(HardwareCommandResponse responseMethod, IHardwareCommandMessage sender,
            Int32 messageId, ErrorTypes status, object returnValue, Exception errorInfo)
        {
            if (responseMethod == null)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    responseMethod(sender, status, returnValue, errorInfo);
                }
                catch (Exception e)
                {
                    ExceptionHandling.Log(EventLogEntryType.Error, "The response handler of hardware command " + messageId + " threw", e);
                }
            });
        }
    }
}
