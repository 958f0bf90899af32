namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;

    /// <summary>
    /// A setting of an SMBus block device (a clock generator): each value is selected by writing
    /// masked bytes at indexes of the device's register block, and recognised by reading them back.
    /// </summary>
    public class SmbusBlockItemData<T> : SmbusSettingItemData<SmbusBlockSettingsInitData, T> where T : struct, IComparable
    {
        protected byte m_BlockByteCount;
        protected byte m_BlockStartBit;
        protected byte m_BlockEndBit;

        public SmbusBlockItemData(ItemId idOfItem, bool valueWritable, bool rebootRequired, SettingModes mode)
            : base(idOfItem, valueWritable, rebootRequired, mode)
        {
        }

        public void LoadSmbusBlockSizeInit(byte byteCount, byte startBit, byte endBit)
        {
            m_BlockByteCount = byteCount;
            m_BlockStartBit = startBit;
            m_BlockEndBit = endBit;
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        /// <summary>
        /// One byte read per block index any setting uses, in ascending index order.
        /// </summary>
        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            foreach (byte index in _ReadIndexes())
            {
                msgEntries.Add(new SmbusByteReadCommandMessage(m_SmbusAddress.Value, index, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            foreach (SmbusBlockSetting setting in GetInstance(appliedSetting).GenericSettingHardwareData.settings)
            {
                msgEntries.Add(new SmbusByteReadModifyWriteCommandMessage(m_SmbusAddress.Value, setting.index, setting.andMask, setting.orMask, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        /// <summary>
        /// The value whose bytes match what was read (the auto-mode entry first); the bits an
        /// entry writes (its and-mask) must equal its or-mask.
        /// </summary>
        public override T GetValueFromData(object hardwareData)
        {
            object[] values = _ReadValues(hardwareData);
            List<byte> indexes = _ReadIndexes();
            Dictionary<byte, byte> read = new Dictionary<byte, byte>();
            for (int i = 0; i < indexes.Count; i++)
            {
                read[indexes[i]] = (byte)values[i];
            }
            if (m_AutoModeSetting != null && _Matches(m_AutoModeSetting.GenericSettingHardwareData, read))
            {
                return m_AutoModeSetting.Value;
            }
            foreach (GenericSetting<SmbusBlockSettingsInitData, T> setting in m_Settings)
            {
                if (_Matches(setting.GenericSettingHardwareData, read))
                {
                    return setting.Value;
                }
            }
            throw new Exception("Data does not match any items in the SMBus block device settings table.");
        }

        private static bool _Matches(SmbusBlockSettingsInitData data, Dictionary<byte, byte> read)
        {
            List<SmbusBlockSetting> checks = data.settings.Where(s => !s.ignoreOnRead).ToList();
            return checks.Count > 0 && checks.All(s => read.ContainsKey(s.index) &&
                (read[s.index] & s.andMask) == (s.orMask & s.andMask));
        }

        private List<byte> _ReadIndexes()
        {
            IEnumerable<GenericSetting<SmbusBlockSettingsInitData, T>> all = m_Settings;
            if (m_AutoModeSetting != null)
            {
                all = all.Concat(new[] { m_AutoModeSetting });
            }
            return all.SelectMany(s => s.GenericSettingHardwareData.settings).Select(s => s.index).Distinct().OrderBy(i => i).ToList();
        }

        public override object Clone()
        {
            SmbusBlockItemData<T> clone = new SmbusBlockItemData<T>(IdOfItem, IsValueWritable, IsRebootRequired, Mode);
            clone.LoadSmbusBlockSizeInit(m_BlockByteCount, m_BlockStartBit, m_BlockEndBit);
            clone.m_SmbusAddress = m_SmbusAddress;
            clone.m_Settings.AddRange(m_Settings);
            clone.m_AutoModeSetting = m_AutoModeSetting;
            return clone;
        }
    }
}
