using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.HardwareAbstraction;

namespace Intel.PerfTune.VirtualDevices
{
    /// <summary>
    /// Holds a command message together with the event ids issued for it.
    /// </summary>
    internal class MessageCount
    {
        /// <summary>
        /// The command these event ids were issued for.
        /// </summary>
        public IVirtualDeviceCommandProcessing cmd;
        /// <summary>
        /// Starts empty, so a new instance never needs a null check on this list.
        /// </summary>
        public List<EventId> eventIdList = new List<EventId>();

        /// <summary>
        /// MessageCount constructor.
        /// </summary>
        public MessageCount(IVirtualDeviceCommandProcessing myCmd)
        {
            cmd = myCmd;
        }
    }//MessageCount class
}//Intel.PerfTune.VirtualDevices namespace
