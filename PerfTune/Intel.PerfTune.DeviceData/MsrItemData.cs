/*
 * Translates a table of MSR settings into hardware command messages and back. Applying a value
 * yields one read-modify-write per address of that value's setting, and reading yields one read
 * per distinct address in the table. Decoding matches read data against each setting's expected
 * entries. Only discrete settings can be decoded; continuous mode and commit requests throw.
 */
namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Intel.GenericParameters;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.HardwareAbstraction;

    public class MsrItemData<T> : GenericSettingItemData<MsrSettingsInitData, T> where T : struct, IComparable
    {
        protected uint m_AddressEnum;
        protected List<MsrSettingsInitData> m_InitializationList = new List<MsrSettingsInitData>();

        public MsrItemData(ItemId idOfItem, bool valueWritable, bool rebootRequired, SettingModes mode)
            : base(idOfItem, valueWritable, rebootRequired, mode)
        {
            
        }

        /// <summary>
        /// Returns an empty list: this type issues no initialization messages.
        /// </summary>
        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            var msgEntries = new List<IHardwareCommandMessage>();

            return msgEntries;
        }

        /// <summary>
        /// Looks up the setting for appliedValue and emits one masked write per entry of its
        /// AddressEnum. AndMasks and OrMasks are read at the same positions, so they must be at
        /// least as long, or the loop throws IndexOutOfRangeException.
        /// </summary>
        public override List<IHardwareCommandMessage> GetApplyMessage(T appliedValue, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            var msgEntries = new List<IHardwareCommandMessage>();
            var localValue = appliedValue;

            var i = this.GetInstance(localValue);
            for (var j = 0; j < i.GenericSettingHardwareData.AddressEnum.Length; j++)
            {
                msgEntries.Add(new MsrReadModifyWriteCommandMessage(
                    i.GenericSettingHardwareData.AddressEnum[j],
                    i.GenericSettingHardwareData.AndMasks[j],
                    i.GenericSettingHardwareData.OrMasks[j],
                    hwResponse,
                    exceptionContext));
            }

            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetReadMessage(HardwareCommandResponse hwResponse, object exceptionContext)
        {
            var msgEntries = new List<IHardwareCommandMessage>();
            var msrReadRequestList = new List<uint>();

            // Find addresses that we actually need to get...
            foreach (var setting in m_Settings)
            {
                // Only the regular settings are scanned here; the auto-mode setting's addresses
                // are not added.
                foreach (var msrReq in setting.GenericSettingHardwareData.AddressEnum)
                {
                    if (!msrReadRequestList.Contains(msrReq))
                    {
                        msrReadRequestList.Add(msrReq);
                    }
                }
            }

            // Sorting gives an ascending read order whatever the table order; e.g. settings using
            // {5, 3} and {3} give reads of 3 and then 5.
            msrReadRequestList.Sort();

            for (var i = 0; i < msrReadRequestList.Count; i++)
            {
                msgEntries.Add(new MsrReadCommandMessage(
                    msrReadRequestList[i],
                    hwResponse,
                    exceptionContext));
            }

            return msgEntries;
        }

        public override List<IHardwareCommandMessage> GetCommitMessage(T commitSetting, HardwareCommandResponse hwResponse, object exceptionContext)
        {
            throw new Exception("MSR Devices do not support Commit messages");
        }

        public override T GetValueFromData(object HardwareData)
        {
            object[] hwObjectArray;
            ulong[] hwValues;
            var isMatchFound = false;

            // HardwareData is either an object[] of values, copied element by element into a
            // ulong[], or a single value, which must be a boxed ulong because the cast below
            // unboxes it.
            hwObjectArray = HardwareData as object[];
            if (hwObjectArray != null)
            {
                hwValues = new ulong[hwObjectArray.Length];
                hwObjectArray.CopyTo(hwValues, 0);
            }
            else
            {
                hwValues = new ulong[1];
                hwValues[0] = (ulong)HardwareData;
            }

            //First, loop through settings table and find a match:

            switch (m_Mode)
            {
                case SettingModes.Discrete:

                    // The auto-mode setting is tried first, so when its entries match, it wins
                    // over any table entry that would match the same data.
                    if (m_AutoModeSetting != null)
                    {
                        isMatchFound = true;
                        // Each entry's addressEnum is used as a position in hwValues, so it must
                        // be less than the number of values passed in. Every entry must match, so
                        // a setting with no entries matches any data.
                        foreach (var valueEntry in m_AutoModeSetting.GenericSettingHardwareData.hwValueEntries)
                        {
                            //That's where the AddressEnum becomes important.  We need to be sure we're comparing a
                            //reasonable value.
                            bool isMatchPartial = valueEntry.CheckMatch(hwValues[valueEntry.addressEnum]);
                            if (isMatchPartial == false)
                            {
                                isMatchFound = false;
                            }
                        }
                        if (isMatchFound)
                        {
                            return m_AutoModeSetting.Value;
                        }
                    }

                    // Settings are tried in list order, and the first full match is returned.
                    for (int j = 0; j < m_Settings.Count; j++)
                    {
                        var addressIndex = 0;
                        isMatchFound = true;
                        foreach (var valueEntry in m_Settings[j].GenericSettingHardwareData.hwValueEntries)
                        {
                            // As in the auto-mode check, each entry is compared against the value
                            // read from the address it refers to.
                            bool isMatchPartial = valueEntry.CheckMatch(hwValues[valueEntry.addressEnum]);
                            if (isMatchPartial == false)
                            {
                                isMatchFound = false;
                            }
                            addressIndex++;
                        }
                        if (isMatchFound)
                        {
                            return m_Settings[j].Value;
                        }
                    }
                    // With no match, break leads to the throw after the switch.
                    break;
                case SettingModes.Continuous:

                    //For the continuous case, we can't easily get an HW value from the settings list.
                    throw new InvalidOperationException(
                        "MSR get value from data not implemented for Continuous mode settings");

                default:
                    throw new InvalidOperationException("Unhandled SettingsMode.");
            }

            //If we weren't able to find a match, throw an exception:
            throw new Exception("Data does not match any items in the MSR Device settings table.");
        }

        /// <summary>
        /// Only the id, writable flag, reboot flag and mode reach the constructor; this method
        /// copies no settings table.
        /// </summary>
        public override object Clone()
        {
            var obj = new MsrItemData<T>(IdOfItem, IsValueWritable, IsRebootRequired, Mode);
            return obj;
        }
    }
}
