using System;
using System.Collections.Generic;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.ItemPrioritization;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.VirtualDevices
{
    // response delegate invoked when a virtual device command completes
    public delegate void VirtualDeviceResponse(IVirtualDeviceCommandMessage sender, EventId IdOfEvent, ItemId IdOfItem, ErrorTypes status, Object ReturnValue, List<Exception> ErrorInfo);

    // delegate invoked when an item is not supported by the virtual device
    public delegate void VirtualDeviceUnsupportedResponse(ItemId IdOfItem);

    // delegate for commands to declare that they are processible
    // processing commands is an internal activity
    internal delegate void ProcessVirtualDeviceCommand(IVirtualDeviceCommandProcessing cmdMsg);

    // a command message in the virtual device command queue
    public interface IVirtualDeviceCommandMessage
    {
        /// <summary>
        /// Identifies this command's event so its response can be matched to it.
        /// </summary>
        EventId IdOfEvent { get; }

        /// <summary>
        /// Settable so a command can be retargeted to a different item after creation.
        /// </summary>
        ItemId IdOfItem { get; set; }

        /// <summary>
        /// Called with the sender, event, item, status, return value and any errors once the
        /// command completes.
        /// </summary>
        VirtualDeviceResponse ResponseHandler { get; set; }
    }

    // interface representing a command message
    // in the virtual device command queue
    // the virtual devices reference these commands
    // by converting them into less ambiguous
    // types that facilitate matching abilities
    internal interface IVirtualDeviceCommandProcessing
    {
        // a setter for getting the command method populated
        ProcessVirtualDeviceCommand ProcessCommand { get; set; }

        // how important this message is in relation to others
        MessagePriority PriorityLevel { get; }

        // a representative event id, we'll be given a specific
        //  one in response, should the caller override it for
        //  distinction purposes
        EventId IdOfEvent { get; set; }

        // this command message is/is not ready to be submitted to the device command processor
        Boolean MessageReady { get; }

        // handy identifiers, say for debug or circumstance preference
        VirtualDeviceCommandType MessageCommandType { get; }
    }
}
