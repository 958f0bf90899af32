/*
 * Builds a command that asks a virtual device to compute a derived item's value from the
 * dependency values passed in. The constructor rejects non-derived ItemIds, stores the dependency
 * map as the parameter list and marks the message ready at once.
 */
using Intel.PerfTune.ItemPrioritization;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.VirtualDevices
{
    public sealed class VirtualDeviceCalculateDerivedValueCommand : BaseVirtualDeviceCommandMessage
    {
        public
        VirtualDeviceCalculateDerivedValueCommand(ItemId item, VirtualDeviceResponse responseMethod, IDictionary<ItemId, System.IComparable> dependencyValues)
            : base(item, VirtualDeviceCommandType.CALCULATE_DERIVED_VALUE,
                Prioritization.GetPriority(item), responseMethod)
        {
            // Only ItemIds of type DERIVED_SETTING_TYPE are accepted; any other type throws before
            // the dependency map is stored.
            if (ItemIdUtil.GetItemType(item) != ItemType.DERIVED_SETTING_TYPE)
                throw new VirtualDeviceException("Attempting to create a VirtualDeviceCalculateDerivedValueCommand for an ItemId that isn't derived!");

            // a set of dependency values, i.e. [ItemId, Value]
            m_ParameterList = dependencyValues;
            m_MessageReady = true;
        }
    }
}
