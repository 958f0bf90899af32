/*
 * IO-port commands for the HardwareCommandProcessor queue. The inherited Bind takes the
 * processor's IO driver, and _Execute runs on the processor's thread. Reads box the driver's
 * UInt32, writes return true, and a driver exception becomes a HardwareMethodCallError response in
 * the base class.
 */
using System;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>Reads an IO port; answers a boxed UInt32 of the access width.</summary>
    public class PortIoReadCommandMessage : BaseIoCommandMessage
    {
        protected UInt32 m_IoPort;

        public PortIoReadCommandMessage(UInt32 ioPort, UInt32 dataWidth, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(dataWidth, cmdResponse, exceptionContext)
        {
            m_IoPort = ioPort;
        }

        protected override object _Execute()
        {
            UInt32 value;
            // The width in bytes goes to the driver unchanged; the value comes back through the
            // out parameter and is boxed as UInt32.
            m_Io.PortIoRead(m_IoPort, m_DataWidthInBytes, out value);
            return value;
        }
    }

    /// <summary>Read-modify-write of an IO port: the bits of andMask take those of orMask.</summary>
    public class PortIoReadModifyWriteCommandMessage : PortIoReadCommandMessage
    {
        protected UInt32 m_IoAndMask;
        protected UInt32 m_IoOrMask;

        public PortIoReadModifyWriteCommandMessage(UInt32 ioPort, UInt32 ioAndMask, UInt32 ioOrMask, UInt32 dataWidth, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(ioPort, dataWidth, cmdResponse, exceptionContext)
        {
            m_IoAndMask = ioAndMask;
            m_IoOrMask = ioOrMask;
        }

        /// <summary>
        /// This override replaces the read, so the message answers true rather than the port's
        /// value; the port and width are the inherited fields.
        /// </summary>
        protected override object _Execute()
        {
            m_Io.PortIoReadModifyWrite(m_IoPort, m_IoAndMask, m_IoOrMask, m_DataWidthInBytes);
            return true;
        }
    }

    /// <summary>
    /// Reads the register behind an index/data port pair; answers a boxed UInt32 of the access
    /// width.
    /// </summary>
    public class PortIndexIoReadCommandMessage : BaseIoCommandMessage
    {
        protected UInt32 m_IoDataPort;
        protected UInt32 m_IoIndexPort;
        protected UInt32 m_IoIndexValue;

        public PortIndexIoReadCommandMessage(UInt32 ioDataPort, UInt32 ioIndexPort, UInt32 ioIndexValue, UInt32 dataWidth, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(dataWidth, cmdResponse, exceptionContext)
        {
            m_IoDataPort = ioDataPort;
            m_IoIndexPort = ioIndexPort;
            m_IoIndexValue = ioIndexValue;
        }

        protected override object _Execute()
        {
            UInt32 value;
            // The driver takes the index port and index value first and the data port after them,
            // an order unlike the constructor's, which takes the data port first.
            m_Io.PortIndexIoRead(m_IoIndexPort, m_IoIndexValue, m_IoDataPort, m_DataWidthInBytes, out value);
            return value;
        }
    }
}
