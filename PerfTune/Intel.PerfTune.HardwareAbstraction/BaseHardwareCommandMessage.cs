using System;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// A hardware command: gets its driver from the HardwareCommandProcessor that queues it, runs
    /// on the processor's thread and answers its sender once, with the value read (or true for a
    /// write) or the error.
    /// </summary>
    public abstract class BaseHardwareCommandMessage : IHardwareCommandMessage, IHardwareCommandProcessor
    {
        protected EventId m_MessageId;
        protected HardwareCommandResponse m_ResponseMethod;
        protected object m_ExceptionContext;
        protected bool m_DeviceReady;

        protected BaseHardwareCommandMessage(HardwareCommandResponse cmdResponse, object exceptionContext)
        {
            m_MessageId = EventIdGenerator.GenerateEventId();
            m_ResponseMethod = cmdResponse;
            m_ExceptionContext = exceptionContext;
        }

        #region IHardwareCommandMessage interface
        public EventId Id
        {
            get { return m_MessageId; }
            set { m_MessageId = value; }
        }

        public HardwareCommandResponse ResponseHandler
        {
            set { m_ResponseMethod = value; }
        }

        public object ExceptionContext
        {
            get { return m_ExceptionContext; }
        }
        #endregion

        #region IHardwareCommandProcessor interface
        public bool DeviceReady
        {
            get { return m_DeviceReady; }
        }

        // *** This method runs on the hardware command processor's thread
        void IHardwareCommandProcessor.ProcessHardwareCommand()
        {
            ErrorTypes err = ErrorTypes.NoError;
            object retValue = null;
            Exception outerException = null;

            if (m_DeviceReady)
            {
                try
                {
                    retValue = _Execute();
                }
                catch (Exception e)
                {
                    err = ErrorTypes.HardwareMethodCallError;
                    outerException = new HardwareException("Unable to perform the requested operation - " + GetType().Name, e);
                }
            }
            else
            {
                err = ErrorTypes.HardwareDeviceNotReady;
                outerException = new HardwareException("Device not ready for " + GetType().Name);
            }
            HardwareCommandProcessor.RespondWithContextSwitch(m_ResponseMethod, this, (Int32)m_MessageId, err, retValue, outerException);
        }
        #endregion

        /// <summary>
        /// Takes the driver this message needs from the processor; the device is ready when the
        /// driver could be opened.
        /// </summary>
        internal abstract void Bind(HardwareCommandProcessor processor);

        /// <summary>
        /// Performs the command on the driver; returns the value read, or true for a write.
        /// </summary>
        protected virtual object _Execute()
        {
            throw new NotSupportedException(GetType().Name + " performs its own command");
        }
    }

    /// <summary>
    /// Base of the IO-port commands: the IO driver and the access width in bytes.
    /// </summary>
    public abstract class BaseIoCommandMessage : BaseHardwareCommandMessage
    {
        protected ChipsetAccessLib.IoControlClass m_Io;
        protected UInt32 m_DataWidthInBytes;

        protected BaseIoCommandMessage(UInt32 dataWidth, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(cmdResponse, exceptionContext)
        {
            m_DataWidthInBytes = dataWidth;
        }

        internal override void Bind(HardwareCommandProcessor processor)
        {
            m_Io = processor.Io;
            m_DeviceReady = m_Io != null;
        }
    }
}
