/*
 * Tracks battery state and power mode behind one lock, and raises change events when a derived
 * class assigns a new value. The constructor subscribes to WMI power-management events and starts
 * the watcher. Each arriving event is converted to a PowerManagementEvent and passed to the
 * virtual ProcessPowerEvent, which forwards suspend, resume and OEM events to PowerEvent
 * subscribers. Derived classes read state their own way and assign it through the protected
 * setters, so change detection and event raising stay here.
 */
using System;
using System.Globalization;
using System.Management;
using System.Runtime.CompilerServices;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;

namespace Intel.PerfTune.Power
{
    public abstract class PowerManagerBase : IPowerManager
    {
        /// <summary>
        /// Guards batteryState and powerMode, and is exposed through TheLock so derived classes can
        /// take the same lock.
        /// </summary>
        object theLock = new object();

        protected PowerManagerBase()
        {
            var query = new WqlEventQuery("Win32_PowerManagementEvent");
            this.powerEventWatcher = new ManagementEventWatcher(query);
            this.powerEventWatcher.EventArrived += PowerEventArrived;
            this.powerEventWatcher.Start();

            // Both start as NotSpecified, so the first value other than NotSpecified that a
            // derived class assigns counts as a change and raises its event.
            this.batteryState = BatteryStateInfo.NotSpecified;
            this.powerMode = PowerModeInfo.NotSpecified;
        }

        protected object TheLock { get {  return this.theLock; } }

        BatteryStateInfo batteryState;
        PowerModeInfo powerMode;

        private void OnBatteryStateChange(BatteryStateInfo oldState, BatteryStateInfo newState)
        {
            if (BatteryStateChanged != null)
            {
                BatteryStateChanged(this, new BatteryStateChangeEventArgs(oldState, newState));
            }
        }

        private void OnPowerModeChange(PowerModeInfo oldMode, PowerModeInfo newMode)
        {
            if (PowerModeChanged != null)
            {
                PowerModeChanged(this, new PowerModeChangeEventArgs(oldMode, newMode));
            }
        }

        private void OnPowerEvent(PowerManagementEvent pme)
        {
            if (this.PowerEvent != null)
            {
                PowerEvent(this, new PowerEventArgs(pme));
            }
        }

        public BatteryStateInfo BatteryState
        {
            get
            {
                lock (this.theLock)
                {
                    return this.batteryState;
                }
            }
            protected set
            {
                lock (this.theLock)
                {
                    // The event fires only when the value differs, so assigning the same value
                    // again is silent; handlers run while the lock is held.
                    if (value != this.batteryState)
                    {
                        BatteryStateInfo oldState = this.batteryState;
                        this.batteryState = value;
                        OnBatteryStateChange(oldState, value);
                    }
                }
            }
        }

        public PowerModeInfo PowerMode
        {
            get
            {
                lock (this.theLock)
                {
                    return this.powerMode;
                }
            }
            protected set
            {
                lock (this.theLock)
                {
                    if (value != this.powerMode)
                    {
                        PowerModeInfo oldMode = this.powerMode;
                        this.powerMode = value;
                        OnPowerModeChange(oldMode, this.powerMode);
                    }
                }
            }
        }

        public event EventHandler<BatteryStateChangeEventArgs> BatteryStateChanged;
        public event EventHandler<PowerModeChangeEventArgs> PowerModeChanged;
        public event EventHandler<PowerEventArgs> PowerEvent;

        private ManagementEventWatcher powerEventWatcher = null;

        private void PowerEventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // EventType arrives as an object, and Convert.ToUInt16 with the invariant culture
                // turns it into a number before the enum cast; a missing property or unconvertible
                // value throws into the catch below.
                PowerManagementEvent powerEvent = (PowerManagementEvent)Convert.ToUInt16(e.NewEvent.Properties["EventType"].Value, CultureInfo.InvariantCulture);
                ProcessPowerEvent(powerEvent);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so it does not propagate out of the
                // EventArrived handler.
                LoggerBase<Logger>.TraceError(@"Error in power management handler: {0}", ex.ToString());
            }
        }

        protected virtual void ProcessPowerEvent(PowerManagementEvent pme)
        {
          // Only these four event types reach PowerEvent; the rest are dropped here, though an
          // override still sees every event.
          switch (pme)
          {
            case PowerManagementEvent.EnteringSuspend:
            case PowerManagementEvent.ResumeFromSuspend:
            case PowerManagementEvent.OEMEvent:
            case PowerManagementEvent.ResumeAutomatic:
                OnPowerEvent (pme);
                break;
          }
        }

        protected virtual void Dispose(bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                // Detaches the handler, then stops and releases the watcher.
                this.powerEventWatcher.EventArrived -= PowerEventArrived;
                this.powerEventWatcher.Stop();
                this.powerEventWatcher.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            // Each getter takes the lock on its own, so the two values can come from different
            // moments.
            return string.Format(CultureInfo.InvariantCulture, @"PowerManager Status: PowerMode = {0}, BatteryState = {1}", PowerMode.ToString(), BatteryState.ToString());
        }
    }
}
