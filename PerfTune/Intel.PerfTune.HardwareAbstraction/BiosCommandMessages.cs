using System;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// Reads the entry a BIOS setting will have at the next boot; answers a boxed UInt16.
    /// </summary>
    public class BiosSettingReadCommandMessage : BaseHardwareCommandMessage
    {
        protected Byte m_SettingId;
        protected BiosAccessLib.BiosSettingControlClass m_Bios;

        public BiosSettingReadCommandMessage(Byte settingId, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(cmdResponse, exceptionContext)
        {
            m_SettingId = settingId;
        }

        internal override void Bind(HardwareCommandProcessor processor)
        {
            m_Bios = processor.Bios;
            m_DeviceReady = m_Bios != null;
        }

        protected override object _Execute()
        {
            UInt16 value = 0;
            m_Bios.ReadSettingForNextBoot(m_SettingId, ref value);
            return value;
        }
    }

    /// <summary>Asks the BIOS to boot next with the given entry of a setting.</summary>
    public class BiosSettingWriteCommandMessage : BiosSettingReadCommandMessage
    {
        protected UInt16 m_Entry;

        public BiosSettingWriteCommandMessage(Byte settingId, UInt16 entry, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(settingId, cmdResponse, exceptionContext)
        {
            m_Entry = entry;
        }

        protected override object _Execute()
        {
            m_Bios.WriteSettingForNextBoot(m_SettingId, m_Entry);
            return true;
        }
    }
}
