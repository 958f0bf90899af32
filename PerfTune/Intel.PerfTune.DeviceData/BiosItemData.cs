/*
 * Models a firmware setting whose choices form a table in m_Settings, each pairing a ushort entry
 * number with a typed value. A read sends one BIOS read command, and the entry number it answers
 * is mapped back to its value. Apply and commit each send one write command carrying the entry
 * number of the chosen value. Both commands identify the firmware interface by the implementation
 * type cast to a byte. The default and boot values are resolved from entry numbers through the
 * same table lookup.
 */
namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;

    /// <summary>
    /// A BIOS setting: a table of entries, each a value; the item reads and writes the entry the
    /// BIOS will use at the next boot, so every change needs a reboot.
    /// </summary>
    public class BiosItemData<T> : GenericSettingItemData<ushort, T> where T : struct, IComparable
    {
        protected BiosDataType m_BiosDataType;
        protected BiosImplementationType m_BiosImplementationType;

        public BiosItemData(ItemId idOfItem, bool valueWritable, bool rebootRequired)
            : base(idOfItem, valueWritable, rebootRequired, SettingModes.Discrete)
        {
        }

        public void LoadBiosDataType(BiosDataType dataType)
        {
            m_BiosDataType = dataType;
        }

        public void LoadBiosImplementationType(BiosImplementationType implementationType)
        {
            m_BiosImplementationType = implementationType;
            // Only loading the implementation type marks the item ready; loading the data type
            // alone leaves readiness unchanged.
            m_DeviceReady = true;
        }

        public BiosDataType DataTypeOfBios
        {
            get { return m_BiosDataType; }
        }

        /// <summary>The firmware's default entry gives the system default value.</summary>
        public void LoadDefaultSetting(ushort entry)
        {
            SystemDefaultValue = _ValueOfEntry(entry);
        }

        /// <summary>The entry the system booted with gives the value on boot.</summary>
        public void LoadValueAtBoot(ushort entry)
        {
            ValueOnBoot = _ValueOfEntry(entry);
        }

        /// <summary>
        /// Linear search in which the first match wins, so duplicate entry numbers resolve to the
        /// earliest setting. An unknown entry throws instead of returning a default, so
        /// LoadDefaultSetting, LoadValueAtBoot and GetValueFromData all fail on entries missing
        /// from the table.
        /// </summary>
        private T _ValueOfEntry(ushort entry)
        {
            foreach (GenericSetting<ushort, T> setting in m_Settings)
            {
                if (setting.GenericSettingHardwareData == entry)
                {
                    return setting.Value;
                }
            }
            throw new ArgumentOutOfRangeException("entry", entry, "The BIOS table of " + IdOfItem + " has no such entry");
        }

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // No setup command is sent, so initialization yields an empty list.
            return new List<IHardwareCommandMessage>();
        }

        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            msgEntries.Add(new BiosSettingReadCommandMessage((byte)m_BiosImplementationType, hwResponse, exceptionContext));
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetApplyMessage(T appliedSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            List<IHardwareCommandMessage> msgEntries = new List<IHardwareCommandMessage>();
            // The write carries the entry number of the setting that GetInstance returns for the
            // value, not the value itself.
            msgEntries.Add(new BiosSettingWriteCommandMessage((byte)m_BiosImplementationType, GetInstance(appliedSetting).GenericSettingHardwareData, hwResponse, exceptionContext));
            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            // Committing builds exactly the same write message as applying.
            return GetApplyMessage(commitSetting, hwResponse, exceptionContext);
        }

        /// <summary>The read answers the entry number; the item's value is that entry's.</summary>
        public override T GetValueFromData(object hardwareData)
        {
            // Only the first read value is used, cast to ushort; a read answering 3 yields the
            // value of the setting whose entry is 3.
            return _ValueOfEntry((ushort)_ReadValues(hardwareData)[0]);
        }

        public override object Clone()
        {
            BiosItemData<T> clone = new BiosItemData<T>(IdOfItem, IsValueWritable, IsRebootRequired);
            // The clone gets its own list of the same entries, plus the loaded types, readiness
            // and default and boot values, so it works without reloading.
            clone.m_Settings.AddRange(m_Settings);
            clone.m_BiosDataType = m_BiosDataType;
            clone.m_BiosImplementationType = m_BiosImplementationType;
            clone.m_DeviceReady = m_DeviceReady;
            clone.m_SystemDefaultValue = m_SystemDefaultValue;
            clone.m_ValueOnBoot = m_ValueOnBoot;
            return clone;
        }
    }
}
