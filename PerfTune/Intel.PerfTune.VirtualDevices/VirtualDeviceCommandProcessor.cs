using System;
using System.Collections.Generic;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.ItemPrioritization;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Pairs a hardware event with the value its read returned.
    /// </summary>
    internal class HardwareEventIdAndValue
    {
        public EventId localEvent;
        public Object value;
    }

    /// <summary>
    /// Tracks how many hardware events are still outstanding and the values collected so far.
    /// </summary>
    internal class HwCommandCompletionSet
    {
        public int eventCounter;
        public List<HardwareEventIdAndValue> eventidValues;
    }

    // whenever we get a response back from
    //  the hardware for a read command, we'll
    //  have to find what derived items have
    //  include this ItemId as a dependency
    //  and update the value of that dependency
    //  if it hasn't done so or reduce the
    //  outstanding count for responses.
    internal class DerivedMonitorEventIdItemIdAndValue
    {
        public EventId localEvent;
        public ItemId localItemId;
        public System.IComparable value;
    }

    // the value stored in m_dMonitorCommandCompletionSet, which is
    //  indexed by the Id of the virtual ItemId requested. The count is
    //  the number of outstanding responses that are needed. The
    //  EventId in it is the one the user originally asked for.
    // When a command comes back complete for a dependency, we can
    //  inform the user that the derived item they wanted has the
    //  value they want and be done
    internal class DerivedMonitorCommandCompletionSet
    {
        /// <summary>
        /// Number of dependency responses still awaited; the derived value is reported once this
        /// reaches zero.
        /// </summary>
        public int eventCounter;
        /// <summary>
        /// Callback for the user's original request, invoked when all dependencies have completed.
        /// </summary>
        public VirtualDeviceResponse eventHandler;
        //per item we need to remember the ItemId, EventId and value if one completes
        public List<DerivedMonitorEventIdItemIdAndValue> eventIdItemIdValues;
    }
}
