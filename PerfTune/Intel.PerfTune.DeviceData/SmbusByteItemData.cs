namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Intel.PerfTune.CommonDefs;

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

        protected override IEnumerable<SmbusBlockSetting> _Writes(SmbusSettingsInitData<byte> hardwareData)
        {
            return hardwareData.settings.Select(s => new SmbusBlockSetting(s.smbusCommand, s.andMask, s.orMask, s.ignoreOnRead));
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
