using System;

namespace Intel.PerfTune.Watchdog
{
    /// <summary>
    /// Returns true when the covered object is stable. Returning false or throwing withholds that
    /// tick's ping. obj is the object the delegate was registered with.
    /// </summary>
    public delegate bool WatchDogTimerPingDelegate(IWatchdog sender, object obj);

    /// <summary>
    /// These are bit flags and combine, for example Initialized | Running | TimeoutOccurred.
    /// NotSupported overrides the others: Start, Stop and EnableOnNextBoot do nothing while it is
    /// set.
    /// </summary>
    [Flags]
    public enum WatchdogStatus : uint
    {
        Initialized         = 0x00000001,
        Running             = 0x00000002,
        TimeoutOccurred     = 0x00000004,
        EnabledForNextBoot  = 0x00000008,
        NotSupported        = 0x00000080
    }

    public interface IWatchdog
    {
        /// <summary>
        /// The status of the watchdog
        /// </summary>
        WatchdogStatus Status { get; }

        /// <summary>
        /// Does the BIOS support enabling the WDT at boot (and passing control to the OS)?
        /// </summary>
        bool BootSupport { get; }

        /// <summary>
        /// Initializes the Watchdog interface (probably should only be called from an object that
        /// can be a Windows Service) 
        /// </summary>
        void Init();

        /// <summary>
        /// Registers an object to provide coverage while the Watchdog is running. Registering
        /// atleast one object will start the Watchdog timer. 
        /// </summary>
        /// <param name="obj">The object that requires coverage</param>
        void RegisterWatchdogTimerObject(object obj, WatchDogTimerPingDelegate pingDelegate);
        /// <summary>
        /// Registers coverage with no stability check, so this object never withholds a ping.
        /// </summary>
        void RegisterWatchdogTimerObject(object obj);

        /// <summary>
        /// Remove an object's registration. Removing the last object will stop the Watchdog
        /// timer.
        /// </summary>
        /// <param name="obj">The object that no longer requires coverage.</param>
        void UnregisterWatchdogTimerObject(object obj);

        /// <summary>
        /// Stop the watchdog timer regardless of registered objects.
        /// </summary>
        void ForceWatchdogTimerStop();

        /// <summary>
        /// If the BIOS supports the WDT, this method will request the BIOS to start the WDT on the next
        /// boot (and will pass it's control to the OS).
        /// </summary>
        void EnableOnNextBoot();
    }

    /// <summary>
    /// Win32_PowerManagementEvent event type, see 
    /// http://msdn2.microsoft.com/en-us/library/aa394362.aspx
    /// </summary>
    enum PowerManagementEvent : ushort
    {
        /// <summary>
        /// The values must match the EventType codes of Win32_PowerManagementEvent, because the
        /// handler casts the raw event value to this enum.
        /// </summary>
        EnteringSuspend     = 4,    // system is entering a software suspend state
        ResumeFromSuspend   = 7,    // The system has returned from a software suspend
        PowerStatusChange   = 10,   // The system power status has changed
        OemEvent            = 11,   // An event not identified in the specification has been detected 
        ResumeAutomatic     = 18    // The system has returned from a software suspend
    }
}
