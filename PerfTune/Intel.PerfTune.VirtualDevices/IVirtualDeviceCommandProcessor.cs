using System.Collections.Generic;
using Intel.PerfTune.DeviceData;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.VirtualDevices
{

    /// <summary>
    /// interface to Virtual Device Command Processor
    /// </summary>
    public interface IVirtualDeviceCommandProcessor
    {
        /// <summary>
        /// an event to indicate when an Item is not supported by the Virtual Device
        /// </summary>
        event VirtualDeviceUnsupportedResponse OnItemNotSupported;

        /// <summary>
        /// Check if the ItemId is available for this current platform
        /// </summary>
        bool CheckDevicePresence(ItemId itemId);
        /// <summary>
        /// Gives access to the hardware detection that determines which items this platform
        /// supports.
        /// </summary>
        DeviceDetection DeviceDetectionAccess { get; }

        /// <summary>
        /// Indicates the processor has hit an unrecoverable error.
        /// </summary>
        bool FatalError { get; }

        /// <summary>
        /// Error records are kept per event: added, updated with a status and exception, then
        /// removed when no longer needed.
        /// </summary>
        void AddErrorInfo(EventId eventId);

        void UpdateErrorInfo(EventId eventId, ErrorTypes status, System.Exception error);

        void RemoveErrorInfo(EventId eventId);

        /// <summary>
        /// The boolean reports whether the message was accepted.
        /// </summary>
        bool SendMessage(IVirtualDeviceCommandMessage message);

        // when a derived value is provided, a virtual device
        // will look up its dependencies to look up Virtual ItemIds
        // with their respective EventIds
        List<ItemId> GetDerivedItemDependencies(ItemId itemId);

        // newer simpler approach to look up dependencies
        List<ItemId> GetItemsDerivedFrom(ItemId itemId);

        /// <summary>
        /// Stops the processor; messages should not be sent after this.
        /// </summary>
        void Shutdown();

    }
}
