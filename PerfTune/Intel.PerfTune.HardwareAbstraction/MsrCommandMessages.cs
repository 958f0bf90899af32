using System;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// Reads a processor register by its MsrAddressCodeEnum code; answers a boxed UInt64.
    /// </summary>
    public class MsrReadCommandMessage : BaseHardwareCommandMessage
    {
        protected UInt32 m_AddressEnum;
        protected ChipsetAccessLib.MsrControl m_Msr;

        public MsrReadCommandMessage(UInt32 addressEnum, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(cmdResponse, exceptionContext)
        {
            m_AddressEnum = addressEnum;
        }

        internal override void Bind(HardwareCommandProcessor processor)
        {
            m_Msr = processor.Msr;
            m_DeviceReady = m_Msr != null;
        }

        protected override object _Execute()
        {
            UInt64 value;
            m_Msr.MsrRead(m_AddressEnum, out value);
            return value;
        }
    }

    /// <summary>
    /// Read-modify-write of a processor register by its MsrAddressCodeEnum code: the bits of
    /// andMask take those of orMask.
    /// </summary>
    public class MsrReadModifyWriteCommandMessage : MsrReadCommandMessage
    {
        protected UInt64 m_AndMask;
        protected UInt64 m_OrMask;

        public MsrReadModifyWriteCommandMessage(UInt32 addressEnum, UInt64 andMask, UInt64 orMask, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(addressEnum, cmdResponse, exceptionContext)
        {
            m_AndMask = andMask;
            m_OrMask = orMask;
        }

        protected override object _Execute()
        {
            m_Msr.MsrReadModifyWrite(m_AddressEnum, m_AndMask, m_OrMask);
            return true;
        }
    }
}
