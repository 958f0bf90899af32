using System;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.ItemPrioritization
{
    /// <summary>
    /// Priority of the virtual device commands of an item: settings before monitors, derived
    /// values last, since they wait on the others.
    /// </summary>
    public static class Prioritization
    {
        public static MessagePriority GetPriority(ItemId item)
        {
            try
            {
                switch (ItemIdUtil.GetItemType(item))
                {
                    case ItemType.SETTING_ITEM_TYPE:
                        return MessagePriority.High;
                    case ItemType.DERIVED_SETTING_TYPE:
                        return MessagePriority.Low;
                    default:
                        return MessagePriority.Normal;
                }
            }
            catch (ArgumentException)
            {
                return MessagePriority.Normal;
            }
        }
    }
}
