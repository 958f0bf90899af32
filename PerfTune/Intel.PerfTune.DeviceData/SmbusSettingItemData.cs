/*
 * Builds SMBus messages for a table of settings whose hardware data a derived class turns into
 * masked register writes through _Writes. The device address and command bytes are loaded
 * separately, and either load may mark the device ready when the other is already present. Reads
 * cover every register used by any setting, the auto-mode one included, in ascending order, and
 * applying a value writes that value's registers. Decoding maps each read byte back to its
 * register and returns the first setting whose checked bits all match.
 */
namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Intel.GenericParameters;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;
    using System.Xml.Serialization;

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

        /// <summary>
        /// When a non-empty command is already loaded, the loop leaves m_DeviceReady true; with no
        /// command or an empty one, readiness is left as it was.
        /// </summary>
        public virtual void LoadSmbusAddress(Byte smbusAddress)
        {
            m_SmbusAddress = smbusAddress;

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

        /// <summary>
        /// Copies the bytes so later changes to the caller's array don't reach this object; a null
        /// array throws at its Length.
        /// </summary>
        public virtual void LoadSmbusCommand(Byte[] smbusCommand)
        {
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

        /// <summary>
        /// The masked register writes (register, and-mask, or-mask, ignore-on-read) that select
        /// one setting of the device's table.
        /// </summary>
        protected abstract IEnumerable<SmbusBlockSetting> _Writes(S hardwareData);

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        /// <summary>
        /// One byte read per register any setting uses, in ascending order.
        /// </summary>
        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            foreach (byte register in _ReadRegisters())
            {
                // m_SmbusAddress.Value throws InvalidOperationException when no address has been
                // loaded; the same holds for apply messages.
                msgEntries.Add(new SmbusByteReadCommandMessage(m_SmbusAddress.Value, register, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            // Writes marked ignoreOnRead are still sent here; the flag only drops them from
            // matching in GetValueFromData.
            foreach (SmbusBlockSetting write in _Writes(GetInstance(appliedSetting).GenericSettingHardwareData))
            {
                msgEntries.Add(new SmbusByteReadModifyWriteCommandMessage(m_SmbusAddress.Value, write.index, write.andMask, write.orMask, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        /// <summary>
        /// The value whose registers match what was read (the auto-mode entry first); the bits an
        /// entry writes (its and-mask) must equal its or-mask.
        /// </summary>
        public override T GetValueFromData(object hardwareData)
        {
            // values[i] is taken as the byte read from registers[i], so the values must line up
            // with the ascending register order, with one boxed byte each and at least as many
            // values as registers.
            object[] values = _ReadValues(hardwareData);
            List<byte> registers = _ReadRegisters();
            Dictionary<byte, byte> read = new Dictionary<byte, byte>();
            for (int i = 0; i < registers.Count; i++)
            {
                read[registers[i]] = (byte)values[i];
            }
            if (m_AutoModeSetting != null && _Matches(m_AutoModeSetting.GenericSettingHardwareData, read))
            {
                return m_AutoModeSetting.Value;
            }
            foreach (GenericSetting<S, T> setting in m_Settings)
            {
                if (_Matches(setting.GenericSettingHardwareData, read))
                {
                    return setting.Value;
                }
            }
            throw new Exception("Data does not match any items in the SMBus device settings table.");
        }

        private bool _Matches(S hardwareData, Dictionary<byte, byte> read)
        {
            // Only non-ignored writes are checked, and a setting with none of them never matches.
            // Example: andMask 0x0C, orMask 0x04 and a read of 0x35 give 0x35 & 0x0C = 0x04, a
            // match; a register missing from read fails the check.
            List<SmbusBlockSetting> checks = _Writes(hardwareData).Where(w => !w.ignoreOnRead).ToList();
            return checks.Count > 0 && checks.All(w => read.ContainsKey(w.index) &&
                (read[w.index] & w.andMask) == (w.orMask & w.andMask));
        }

        private List<byte> _ReadRegisters()
        {
            IEnumerable<GenericSetting<S, T>> all = m_Settings;
            if (m_AutoModeSetting != null)
            {
                all = all.Concat(new[] { m_AutoModeSetting });
            }
            // Takes the registers from all settings, the auto-mode one included, drops duplicates
            // and sorts them ascending; e.g. writes to 7, 2 and 7 give 2 and then 7.
            return all.SelectMany(s => _Writes(s.GenericSettingHardwareData)).Select(w => w.index).Distinct().OrderBy(r => r).ToList();
        }
    }
}
