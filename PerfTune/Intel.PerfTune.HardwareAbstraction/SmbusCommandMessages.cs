/*
 * SMBus commands addressed by device address and command byte. Each binds to the processor's SMBus
 * driver, and a null driver makes the message answer HardwareDeviceNotReady without touching the
 * bus. The write subclass reuses the address, command and Bind of the read.
 */
using System;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// Reads one register of an SMBus device; answers a boxed Byte.
    /// </summary>
    public class SmbusByteReadCommandMessage : BaseHardwareCommandMessage
    {
        protected Byte m_SmbusAddress;
        protected Byte m_SmbusCommand;
        protected SmbusAccessLib.SmbusControlClass m_Smbus;

        public SmbusByteReadCommandMessage(Byte smbusAddress, Byte smbusCommand, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(cmdResponse, exceptionContext)
        {
            m_SmbusAddress = smbusAddress;
            m_SmbusCommand = smbusCommand;
        }

        internal override void Bind(HardwareCommandProcessor processor)
        {
            m_Smbus = processor.Smbus;
            // SendMessage calls this under the queue lock before queueing, so readiness reflects
            // whether the processor's constructor could open the SMBus driver.
            m_DeviceReady = m_Smbus != null;
        }

        protected override object _Execute()
        {
            Byte value;
            m_Smbus.ByteRead(m_SmbusAddress, m_SmbusCommand, out value);
            return value;
        }
    }

    /// <summary>
    /// Read-modify-write of one register of an SMBus device: the bits of andMask take those of
    /// orMask.
    /// </summary>
    public class SmbusByteReadModifyWriteCommandMessage : SmbusByteReadCommandMessage
    {
        protected Byte m_AndMask;
        protected Byte m_OrMask;

        public SmbusByteReadModifyWriteCommandMessage(Byte smbusAddress, Byte smbusCommand, Byte andMask, Byte orMask, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(smbusAddress, smbusCommand, cmdResponse, exceptionContext)
        {
            m_AndMask = andMask;
            m_OrMask = orMask;
        }

        protected override object _Execute()
        {
            // One driver call does the read, the masking and the write; the response carries true,
            // not the new register value.
            m_Smbus.ByteReadModifyWrite(m_SmbusAddress, m_SmbusCommand, m_AndMask, m_OrMask);
            return true;
        }
    }
}
