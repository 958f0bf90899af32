/*
 * Creates processor MSR items and fills their value tables from live register reads. The float
 * overload maps a ratio item to its register code through RatioItems and reads the maximum
 * non-turbo ratio as a lower bound. It then loads one setting per ratio, each a single-register
 * read-modify-write under the max-non-turbo and-mask. The bool overload loads a clear setting and
 * a set setting for turbo mode enable. Items outside these two lists throw
 * DeviceNotPresentException.
 */
namespace Intel.PerfTune.DeviceData
{
    using System;
    using System.Collections.Generic;
    using ChipsetAccessLib;
    using Intel.PerfTune.CommonDefs;
    using Intel.PerfTune.ServerUtilities.ProcessorDetails;

    /// <summary>
    /// Fills the MSR items of the processor: the register (by MsrAddressCodeEnum code) behind each
    /// processor item and the table of values it can take.
    /// </summary>
    public class ProcessorTypeDetection
    {
        /// <summary>
        /// Top of the writable ratio range, inclusive.
        /// </summary>
        private const byte MaxRatio = 63;

        private static readonly Dictionary<ItemId, MsrAddressCodeEnum> RatioItems = new Dictionary<ItemId, MsrAddressCodeEnum>
        {
            { ItemId.MAX_NON_TURBO_RATIO, MsrAddressCodeEnum.MaxNonTurboRatio },
            { ItemId.TURBO_MODE_ONE_CORE_MAX_RATIO, MsrAddressCodeEnum.TurboMode1CoreRatioLimit },
            { ItemId.TURBO_MODE_TWO_CORE_MAX_RATIO, MsrAddressCodeEnum.TurboMode2CoreRatioLimit },
            { ItemId.TURBO_MODE_THREE_CORE_MAX_RATIO, MsrAddressCodeEnum.TurboMode3CoreRatioLimit },
            { ItemId.TURBO_MODE_FOUR_CORE_MAX_RATIO, MsrAddressCodeEnum.TurboMode4CoreRatioLimit },
            { ItemId.TURBO_MODE_FIVE_CORE_MAX_RATIO, MsrAddressCodeEnum.TurboMode5CoreRatioLimit },
            { ItemId.TURBO_MODE_SIX_CORE_MAX_RATIO, MsrAddressCodeEnum.TurboMode6CoreRatioLimit },
        };

        /// <summary>
        /// A ratio item: the maximum non-turbo ratio (read only, its one value) or a turbo ratio
        /// limit (writable when the processor's ratio limits are programmable; any ratio from the
        /// maximum non-turbo ratio up).
        /// </summary>
        public void InitializeProcessorData(ItemId item, out MsrItemData<float> itemData)
        {
            MsrAddressCodeEnum code;
            if (!RatioItems.TryGetValue(item, out code))
            {
                throw new DeviceNotPresentException("No processor register for " + item);
            }
            ulong andMask = ProcessorDataCompare.GetAndMaskForDataType(ProcessorDataType.PROCESSOR_MAX_NON_TURBO_RATIO);
            ulong maxNonTurbo;
            new MsrControlClass().MsrRead((uint)MsrAddressCodeEnum.MaxNonTurboRatio, out maxNonTurbo);
            // Needed for every ratio item: it is the only value of the max non-turbo item and the
            // lowest value of a writable turbo item.
            maxNonTurbo &= andMask;

            // The max non-turbo item is never writable; turbo items are writable only when the
            // processor reports programmable ratio limits.
            bool writable = (code != MsrAddressCodeEnum.MaxNonTurboRatio) && ProcessorDetails.IsTurboModeRatioProgrammable();
            itemData = new MsrItemData<float>(item, writable, false, SettingModes.Discrete);
            // A read-only turbo item instead takes its own register's current value, under the
            // same mask, as its single value.
            ulong first = (writable || code == MsrAddressCodeEnum.MaxNonTurboRatio) ? maxNonTurbo : (_Read(code) & andMask);
            ulong last = writable ? MaxRatio : first;
            // E.g. maxNonTurbo 35 on a writable item gives ratios 35..63, 29 settings; a read-only
            // item has first == last, so one setting. A maxNonTurbo above 63 on a writable item
            // would load none.
            for (ulong ratio = first; ratio <= last; ratio++)
            {
                // The ratio is both the or-mask written and the item's value; a readback matches
                // when the masked register bits equal the masked ratio.
                itemData.LoadNewSettingValuePair(new MsrSettingsInitData(new[] { (uint)code }, new[] { andMask }, new[] { ratio }), ratio);
            }
        }

        /// <summary>
        /// Turbo mode enable: bit 38 of the TurboModeEnable register.
        /// </summary>
        public void InitializeProcessorData(ItemId item, out MsrItemData<bool> itemData)
        {
            if (item != ItemId.TURBO_MODE_ENABLE)
            {
                throw new DeviceNotPresentException("No processor register for " + item);
            }
            ulong mask = ProcessorDataCompare.GetAndMaskForDataType(ProcessorDataType.PROCESSOR_TURBO_MODE_ENABLE);
            uint code = (uint)MsrAddressCodeEnum.TurboModeEnable;
            itemData = new MsrItemData<bool>(item, true, false, SettingModes.Discrete);
            // False writes the masked bits as zero, and true sets every one of them, so a readback
            // matches only the all-clear or the all-set pattern.
            itemData.LoadNewSettingValuePair(new MsrSettingsInitData(new[] { code }, new[] { mask }, new[] { 0UL }), false);
            itemData.LoadNewSettingValuePair(new MsrSettingsInitData(new[] { code }, new[] { mask }, new[] { mask }), true);
        }

        private static ulong _Read(MsrAddressCodeEnum code)
        {
            ulong value;
            // A new MsrControlClass serves each read, and the raw register value is returned
            // unmasked, so callers apply their own mask.
            new MsrControlClass().MsrRead((uint)code, out value);
            return value;
        }
    }
}
