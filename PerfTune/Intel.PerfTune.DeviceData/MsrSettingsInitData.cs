namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One register check of an MSR setting: the bits under Mask of the value read from the
    /// addressEnum-th register (in ascending code order) must equal Value.
    /// </summary>
    public class MsrDataEntry
    {
        public int addressEnum;
        public ulong mask;
        public ulong value;

        public MsrDataEntry(int localAddressEnum, ulong localMask, ulong localValue)
        {
            addressEnum = localAddressEnum;
            mask = localMask;
            value = localValue;
        }

        public bool CheckMatch(ulong testData)
        {
            return (testData & mask) == (value & mask);
        }
    }

    /// <summary>
    /// The registers (by MsrAddressCodeEnum code) of one MSR setting, the read-modify-write masks
    /// that apply it, and the checks that recognise it when read back.
    /// </summary>
    public class MsrSettingsInitData
    {
        public uint[] AddressEnum;
        public ulong[] AndMasks;
        public ulong[] OrMasks;
        public List<MsrDataEntry> hwValueEntries = new List<MsrDataEntry>();

        /// <summary>
        /// A setting written to each register by replacing the bits of its and-mask with those of
        /// its or-mask; reading it back checks those bits.
        /// </summary>
        public MsrSettingsInitData(uint[] addressEnum, ulong[] andMasks, ulong[] orMasks)
        {
            AddressEnum = addressEnum;
            AndMasks = andMasks;
            OrMasks = orMasks;
            for (int i = 0; i < addressEnum.Length; i++)
            {
                hwValueEntries.Add(new MsrDataEntry(i, andMasks[i], orMasks[i]));
            }
        }
    }
}
