namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;

    /// <summary>
    /// A setting of an SMBus byte device (a voltage regulator): each value is selected by masked
    /// writes to command registers, and recognised by reading them back.
    /// </summary>
    public class SmbusByteItemData<T> : SmbusSettingItemData<SmbusSettingsInitData<byte>, T> where T : struct, IComparable
    {
        public SmbusByteItemData(ItemId idOfItem, bool valueWritable, bool rebootRequired, SettingModes mode)
            : base(idOfItem, valueWritable, rebootRequired, mode)
        {
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            return new List<IHardwareCommandMessage>();
        }

        /// <summary>
        /// One byte read per command register any setting uses, in ascending order.
        /// </summary>
        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            foreach (byte command in _ReadCommands())
            {
                msgEntries.Add(new SmbusByteReadCommandMessage(m_SmbusAddress.Value, command, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            foreach (SmbusSetting<byte> setting in GetInstance(appliedSetting).GenericSettingHardwareData.settings)
            {
                msgEntries.Add(new SmbusByteReadModifyWriteCommandMessage(m_SmbusAddress.Value, setting.smbusCommand, setting.andMask, setting.orMask, hwResponse, exceptionContext));
            }
            return msgEntries;
        }

        /// <summary>
        /// The value whose registers match what was read (the auto-mode entry first); the bits an
        /// entry writes (its and-mask) must equal its or-mask.
        /// </summary>
        public override T GetValueFromData(object hardwareData)
        {
            object[] values = _ReadValues(hardwareData);
            List<byte> commands = _ReadCommands();
            Dictionary<byte, byte> read = new Dictionary<byte, byte>();
            for (int i = 0; i < commands.Count; i++)
            {
                read[commands[i]] = (byte)values[i];
            }
            if (m_AutoModeSetting != null && _Matches(m_AutoModeSetting.GenericSettingHardwareData, read))
            {
                return m_AutoModeSetting.Value;
            }
            foreach (GenericSetting<SmbusSettingsInitData<byte>, T> setting in m_Settings)
            {
                if (_Matches(setting.GenericSettingHardwareData, read))
                {
                    return setting.Value;
                }
            }
            throw new Exception("Data does not match any items in the SMBus device settings table.");
        }

        private static bool _Matches(SmbusSettingsInitData<byte> data, Dictionary<byte, byte> read)
        {
            List<SmbusSetting<byte>> checks = data.settings.Where(s => !s.ignoreOnRead).ToList();
            return checks.Count > 0 && checks.All(s => read.ContainsKey(s.smbusCommand) &&
                (read[s.smbusCommand] & s.andMask) == (s.orMask & s.andMask));
        }

        private List<byte> _ReadCommands()
        {
            IEnumerable<GenericSetting<SmbusSettingsInitData<byte>, T>> all = m_Settings;
            if (m_AutoModeSetting != null)
            {
                all = all.Concat(new[] { m_AutoModeSetting });
            }
            return all.SelectMany(s => s.GenericSettingHardwareData.settings).Select(s => s.smbusCommand).Distinct().OrderBy(c => c).ToList();
        }

        public override object Clone()
        {
            SmbusByteItemData<T> clone = new SmbusByteItemData<T>(IdOfItem, IsValueWritable, IsRebootRequired, Mode);
            clone.m_SmbusAddress = m_SmbusAddress;
            clone.m_Settings.AddRange(m_Settings);
            clone.m_AutoModeSetting = m_AutoModeSetting;
            return clone;
        }
    }
}
