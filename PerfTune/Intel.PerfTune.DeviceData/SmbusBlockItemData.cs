namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using Intel.PerfTune.CommonDefs;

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

        protected override IEnumerable<SmbusBlockSetting> _Writes(SmbusBlockSettingsInitData hardwareData)
        {
            return hardwareData.settings;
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
