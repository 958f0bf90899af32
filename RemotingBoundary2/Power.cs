/*
 * Declares the power manager's interface, whose two state properties and three events report
 * battery, power-source and power-management changes. It also declares the enums those members
 * report and the serializable event-args types that carry them across the boundary.
 */
using System;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// Being IDisposable, it is disposed by whoever holds it once they are done with it.
    /// </summary>
    public interface IPowerManager : IDisposable
    {
        BatteryStateInfo BatteryState { get; }

        PowerModeInfo PowerMode { get; }

        event EventHandler<BatteryStateChangeEventArgs> BatteryStateChanged;

        event EventHandler<PowerModeChangeEventArgs> PowerModeChanged;

        event EventHandler<PowerEventArgs> PowerEvent;
    }

    /// <summary>
    /// The battery's state; the flags have the values of the debug registry value.
    /// </summary>
    [Flags]
    public enum BatteryStateInfo
    {
        /// <summary>
        /// Zero has no bit, so HasFlag(NotSpecified) is true for every state and cannot test for
        /// it.
        /// </summary>
        NotSpecified = 0,
        High = 1,
        Low = 2,
        Critical = 4,
        /// <summary>
        /// A bit that combines with a level, e.g. High | Charging is 9.
        /// </summary>
        Charging = 8,
        NoSystemBattery = 128
    }

    public enum PowerModeInfo
    {
        NotSpecified = 0,
        AC = 1,
        DC = 2
    }

    /// <summary>
    /// Power events: the first four are the EventType codes of Win32_PowerManagementEvent; the
    /// others are the thermal trip and sleep-state starts.
    /// </summary>
    public enum PowerManagementEvent
    {
        EnteringSuspend = 4,
        ResumeFromSuspend = 7,
        OEMEvent = 11,
        ResumeAutomatic = 18,
        OS_Thermal_Trip = 256,
        /// <summary>
        /// Follows 256 and so is 257; S5_Start is 258.
        /// </summary>
        S3_Start,
        S5_Start
    }

    /// <summary>
    /// Serializable, so a handler across the boundary gets a copy.
    /// </summary>
    [Serializable]
    public class BatteryStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Both states are carried so a handler sees the change without keeping the last state
        /// itself.
        /// </summary>
        public BatteryStateChangeEventArgs(BatteryStateInfo oldState, BatteryStateInfo newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public BatteryStateInfo OldState { get; private set; }

        public BatteryStateInfo NewState { get; private set; }
    }

    [Serializable]
    public class PowerModeChangeEventArgs : EventArgs
    {
        public PowerModeChangeEventArgs(PowerModeInfo oldMode, PowerModeInfo newMode)
        {
            OldMode = oldMode;
            NewMode = newMode;
        }

        public PowerModeInfo OldMode { get; private set; }

        public PowerModeInfo NewMode { get; private set; }
    }

    [Serializable]
    public class PowerEventArgs : EventArgs
    {
        public PowerEventArgs(PowerManagementEvent powerEvent)
        {
            Event = powerEvent;
        }

        public PowerManagementEvent Event { get; private set; }
    }
}
