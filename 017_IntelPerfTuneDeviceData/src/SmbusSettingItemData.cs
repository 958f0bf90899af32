namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;

    using Intel.GenericParameters;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;
    using System.Xml.Serialization;

    /// <summary>
    /// Base for SMBus-backed items; the device counts as ready once both an address and a command
    /// array are loaded, in either order.
    /// </summary>
    public abstract class SmbusSettingItemData<S,T>
        : GenericSettingItemData<S,T> where T : struct, IComparable
    {
        protected Byte[] m_SmbusCommand;
        protected Byte? m_SmbusAddress = null;

        public SmbusSettingItemData(ItemId idOfItem,
                                            bool valueWritable,
                                            bool rebootRequired,
                                            SettingModes mode)
            : base(idOfItem, valueWritable, rebootRequired, mode)
        {
        }

        public virtual void LoadSmbusAddress(Byte smbusAddress)
        {
            m_SmbusAddress = smbusAddress;

            // A byte can never equal null, so when commands are present this always sets
            // m_DeviceReady to true. An empty command array leaves it unchanged.
            if (m_SmbusCommand != null)
            {
                for (int i = 0; i < m_SmbusCommand.Length; i++)
                {
                    m_DeviceReady = true;
                    if (m_SmbusCommand[i].Equals(null))
                    {
                        m_DeviceReady = false;
                    }
                }
            }
        }

        public virtual void LoadSmbusCommand(Byte[] smbusCommand)
        {
            // Copies the array so that later changes to the caller's buffer do not affect the
            // stored commands.
            m_SmbusCommand = new Byte[smbusCommand.Length];

            for (int i = 0; i < smbusCommand.Length; i++)
            {
                m_SmbusCommand[i] = smbusCommand[i];
            }

            if (m_SmbusAddress != null)
            {
                m_DeviceReady = true;
            }
        }
        public override List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            throw new Exception("SMBus Devices do not support Commit messages");
        }
    }
}
