using System;
using Intel.PerfTune.ItemPrioritization;
using Intel.PerfTune.HardwareAbstraction;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.VirtualDevices
{
    // the Key struct will help us cross-reference an ItemId and an EventId
    internal struct CommandTrackingKey
    {
        /// <summary>
        /// Keys on both item and event, so the same item can be tracked under several events.
        /// </summary>
        public ItemId KeyItemId;
        public EventId KeyEventId;
    }

    // needed for tracking dependencies to determine the barrier a derived value
    // command represents in the hardware command queue
    internal struct HwEventIdAndUpdate
    {
        /// <summary>
        /// The three fields work together to treat a derived-value command as a barrier in the
        /// hardware queue until its dependencies finish.
        /// </summary>
        public Boolean EventIdFound; // did hardware command spawned from virtual command finish?
        public Boolean UpdateComplete;  // did we update the count for a dependency ahead of time so we don't calculate several times for every event that happienss to come back?
        public CommandTrackingKey CurrentCommandTrackingKey; // retire the EventId from the associated tracking key tracking map once we're no longer using it
    }
}
