/*
 * Drives a chipset watchdog timer that can reset the machine unless it is pinged regularly. Init
 * probes the hardware, fits the timeout to its limits, sets up a periodic ping timer and
 * subscribes to power events, and must succeed before anything can start or stop the timer.
 * Objects register for coverage: the first registration starts the watchdog and removing the last
 * one stops it. Each ping first asks every registered delegate whether its subsystem is stable and
 * skips the hardware ping if any says no. Suspend stops the watchdog and resume restarts it if it
 * was running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using ChipsetAccessLib;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.Utilities;

namespace Intel.PerfTune.Watchdog
{
    public class Watchdog : IWatchdog
    {
        /// <summary>
        /// Zero means Init has not run yet; Init sets flags on it and Start, Stop and
        /// EnableOnNextBoot read and change the Running and EnabledForNextBoot bits.
        /// </summary>
        private WatchdogStatus status;
        /// <summary>
        /// Created in Init and also used as the lock object around every hardware call and Running
        /// check.
        /// </summary>
        private IChipsetWDTControl watchdogControl;
        /// <summary>
        /// Milliseconds between pings, set in Init to half the fitted timeout.
        /// </summary>
        private uint pingInterval;
        private bool bootSupport;
        private HighPriorityTimer pingTimer;
        private ManagementEventWatcher powerEventWatcher;
        private bool startOnResume;
        /// <summary>
        /// Target timeout of 10 s, i.e. 10000 ms; Init replaces it with the nearest value the
        /// hardware allows.
        /// </summary>
        private uint watchdogTimeout = (uint)TimeSpan.FromSeconds(10).TotalMilliseconds;
        /// <summary>
        /// Target boot timeout of 10 minutes, i.e. 600000 ms; Init fits it to the hardware or sets
        /// it to 0 if it is outside the supported range.
        /// </summary>
        private uint bootTimeout = (uint)TimeSpan.FromMinutes(10).TotalMilliseconds;
        /// <summary>
        /// Maps each covered object to its stability delegate, which may be null; guarded by
        /// locking the dictionary itself.
        /// </summary>
        private Dictionary<object, WatchDogTimerPingDelegate> coverageRegistrations = new Dictionary<object, WatchDogTimerPingDelegate>();

        public Watchdog()
        {
        }

        public WatchdogStatus Status
        {
            get { return status; }
        }

        public bool BootSupport
        {
            get { return bootSupport; }
        }

        /// <summary>
        /// Clamps target into [min, max] and rounds down to a whole number of resolution steps
        /// above min. Example: min 1000, max 60000, res 4000, target 10000 gives 1000 + 4000 *
        /// (9000 / 4000) = 1000 + 4000 * 2 = 9000. A target at or below min yields min; above max
        /// yields max.
        /// </summary>
        private uint CalculateTimeout(uint min, uint max, uint res, uint target)
        {
            if (min > max)
            {
                throw new ApplicationException("Invalid Watchdog timeout values: min > max");
            }
            if (res == 0)
            {
                throw new ApplicationException("Invalid Watchdog timeout values: resolution is zero");
            }

            uint timeout;
            if (target <= min)
            {
                timeout = min;
            }
            else if (target > max)
            {
                timeout = max;
            }
            else
            {
                // Integer division discards the remainder, so the result never exceeds target and
                // always lies on a resolution step from min.
                timeout = min + res * ((target - min) / res);
            }
            return timeout;
        }

        /// <summary>
        /// Timer callback: pings the hardware only if every delegate reports stable and the
        /// watchdog is still marked Running, so an unstable subsystem lets the timer expire.
        /// </summary>
        private void Ping(object sender, DateTime signal_time)
        {
            try
            {
                // Stays true for registrations with a null delegate, so objects registered without
                // a delegate always count as stable.
                bool stable = true;
                lock (coverageRegistrations)
                {
                    foreach (KeyValuePair<object, WatchDogTimerPingDelegate> registration in coverageRegistrations)
                    {
                        if (registration.Value != null)
                        {
                            try
                            {
                                stable = registration.Value(this, registration.Key);
                            }
                            catch (Exception ex)
                            {
                                LoggerBase<Logger>.TraceError("Attemping to call a watchdog timer ping delegate threw an excpection. Assuming instability: WDT will not be pinged.");
                                LoggerBase<Logger>.TraceError(ex.ToString());
                                stable = false;
                            }
                        }
                        // The first unstable registration ends the loop; later delegates are not
                        // called for this ping.
                        if (!stable)
                        {
                            LoggerBase<Logger>.TraceError("A watchdog ping delegate returned that its registered subsystem was unstable; the WDT will not be pinged.");
                            LoggerBase<Logger>.TraceError("Watchdog registration: {0}", registration.Key.ToString());
                            break;
                        }
                    }
                }

                lock (watchdogControl)
                {
                    // Checking Running under the same lock that Start and Stop use keeps a late
                    // timer tick from pinging after Stop has disabled the hardware.
                    if (stable && (status & WatchdogStatus.Running) == WatchdogStatus.Running)
                    {
                        watchdogControl.WdtPing();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("ERROR pinging the watchdog timer");
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
            }
        }

        /// <summary>
        /// Handles Win32_PowerManagementEvent notifications; event types other than EnteringSuspend
        /// and ResumeFromSuspend are logged and otherwise ignored.
        /// </summary>
        private void PowerManagementEventHandler(object sender, EventArrivedEventArgs e)
        {
            LoggerBase<Logger>.Trace("Power management event received: starting handler.");
            try
            {
                PowerManagementEvent eventType = (PowerManagementEvent)Convert.ToUInt16(e.NewEvent.Properties["EventType"].Value, CultureInfo.InvariantCulture);
                LoggerBase<Logger>.Trace("Power managment event handling {0}", eventType.ToString());
                switch (eventType)
                {
                    case PowerManagementEvent.EnteringSuspend:
                        lock (watchdogControl)
                        {
                            // Remembers whether the watchdog was running so the matching resume
                            // event only restarts it in that case.
                            startOnResume = (status & WatchdogStatus.Running) == WatchdogStatus.Running;
                        }
                        Stop();
                        break;
                    case PowerManagementEvent.ResumeFromSuspend:
                        if (startOnResume)
                        {
                            Start();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("Error in power management handler: {0}", ex.ToString());
            }
            LoggerBase<Logger>.Trace("Power managmenet event handling complete.");
        }

        /// <summary>
        /// Adding the first entry into an empty dictionary starts the watchdog. Registering an
        /// object that is already present replaces its delegate and does not restart anything. A
        /// null obj throws on ToString before the dictionary changes.
        /// </summary>
        public void RegisterWatchdogTimerObject(object obj, WatchDogTimerPingDelegate pingDelegate)
        {
            bool first = false;
            lock (coverageRegistrations)
            {
                LoggerBase<Logger>.Trace("Registering object for watchdog timer coverage: {0}", obj.ToString());
                first = coverageRegistrations.Count == 0;
                coverageRegistrations[obj] = pingDelegate;
            }
            // Start is called after the registration lock is released.
            if (first)
            {
                LoggerBase<Logger>.Trace("First object for watchdog timer coverage registered, starting watchdog timer.");
                Start();
            }
        }

        public void RegisterWatchdogTimerObject(object obj)
        {
            RegisterWatchdogTimerObject(obj, null);
        }

        public void UnregisterWatchdogTimerObject(object obj)
        {
            bool last = false;
            lock (coverageRegistrations)
            {
                LoggerBase<Logger>.Trace("Unregistering object from watchdog timer coverage: {0}", obj.ToString());
                // Remove returns false for an unknown object, so unregistering something never
                // registered cannot stop the watchdog.
                if (coverageRegistrations.Remove(obj) && coverageRegistrations.Count == 0)
                {
                    last = true;
                }
            }
            if (last)
            {
                LoggerBase<Logger>.Trace("Last object for watchdog timer coverage unregistered, stopping watchdog timer.");
                Stop();
            }
        }

        /// <summary>
        /// Registrations are left in place, so a later registration finds a non-empty dictionary
        /// and does not restart the watchdog; only unregistering everything and then registering
        /// again does.
        /// </summary>
        public void ForceWatchdogTimerStop()
        {
            LoggerBase<Logger>.Trace("Forcing the watchdog timer to stop.");
            Stop();
            lock (coverageRegistrations)
            {
                int count = coverageRegistrations.Count;
                if (count > 0)
                {
                    LoggerBase<Logger>.TraceError("The watchdog timer is being forced to stop, but there {0} currently {1} active registration{2}", count > 1 ? "are" : "is", count, count > 1 ? "s" : "");
                }
            }
        }

        /// <summary>
        /// Any non-zero status, including NotSupported from an earlier failed attempt, makes later
        /// calls return at once, so Init effectively runs once per instance. Failures in the
        /// presence, capability and power-event steps mark the watchdog NotSupported, which turns
        /// Start, Stop and EnableOnNextBoot into logged no-ops.
        /// </summary>
        public void Init()
        {
            if (status != 0)
            {
                LoggerBase<Logger>.Trace("Watchdog is already initialized");
                return;
            }
            LoggerBase<Logger>.Trace("Initializing watchdog");

            try
            {
                watchdogControl = new ChipsetWDTControlClass();
                int present = 0;
                watchdogControl.WdtIsPresent(out present);
                if (present == 0)
                {
                    LoggerBase<Logger>.TraceWarn("Watchdog is not present");
                    LoggerBase<Logger>.TraceWarn("The service may not have sufficient privileges to use the watchdog timer");
                    // Assignment rather than OR: nothing else has been set yet at this point.
                    status = WatchdogStatus.NotSupported;
                    return;
                }
                LoggerBase<Logger>.Trace("Watchdog timer is present.");
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("ERROR attempting to detect the presence of the watchdog timer:");
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                status = WatchdogStatus.NotSupported;
                return;
            }

            // Failure here is only logged; the timeout check does not affect whether the watchdog
            // is usable.
            try
            {
                int timeoutOccurred;
                watchdogControl.WdtTimeoutOccurred(out timeoutOccurred, 1);
                if (timeoutOccurred != 0)
                {
                    status |= WatchdogStatus.TimeoutOccurred;
                }
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("ERROR attempting to determine if a watchdog timeout occurred");
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
            }

            uint min, max, resolution;
            try
            {
                // The returned limits are compared directly with the millisecond targets, and min,
                // max and resolution are reused below for the boot timeout.
                watchdogControl.WdtGetTimeOutCapabilities(out min, out max, out resolution);
                LoggerBase<Logger>.Trace("Timeout capabilities: min {0}, max {1}, resolution {2}", min, max, resolution);
                watchdogTimeout = CalculateTimeout(min, max, resolution, watchdogTimeout);
                LoggerBase<Logger>.Trace("Watchdog timeout value: {0} ms ", watchdogTimeout);
                // Half the timeout gives two pings per timeout period, e.g. 10000 ms yields a 5000
                // ms interval; Math.Max keeps it at least 1 ms when the timeout is 0 or 1.
                pingInterval = Math.Max(watchdogTimeout / 2, 1u);
                LoggerBase<Logger>.Trace("Ping interval: {0} ms ", pingInterval);
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("ERROR attempting to get the watchdog timeout and ping interval");
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                status |= WatchdogStatus.NotSupported;
                return;
            }

            // Created disabled with AutoReset so that once Start enables it, Ping fires repeatedly
            // at pingInterval until Stop disables it.
            pingTimer = new HighPriorityTimer();
            pingTimer.Elapsed += new HighPriorityTimer.HighPriorityElapsedEventHandler(Ping);
            pingTimer.AutoReset = true;
            pingTimer.Enabled = false;
            pingTimer.Interval = pingInterval;

            try
            {
                int biosToOsSupport = 0;
                watchdogControl.WdtGetBiosToOsSupport(out biosToOsSupport);
                bootSupport = biosToOsSupport != 0;
                if (bootSupport)
                {
                    LoggerBase<Logger>.Trace("BIOS can enable watchdog timer at boot");
                    // Unlike the run timeout, an out-of-range boot timeout is not clamped; it is
                    // set to 0 instead.
                    if (bootTimeout < min || bootTimeout > max)
                    {
                        LoggerBase<Logger>.Trace("ERROR: the supported timeout range of [{0}, {1}] cannot support the boot timeout of {2}.", min, max, bootTimeout);
                        bootTimeout = 0;
                    }
                    else
                    {
                        bootTimeout = CalculateTimeout(min, max, resolution, bootTimeout);
                        LoggerBase<Logger>.Trace("BIOS will use the boot timeout value of {0} ms", bootTimeout);
                    }
                }
                else
                {
                    LoggerBase<Logger>.Trace("BIOS cannot enable watchdog timer at boot");
                }
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("ERROR attempting to determine if the watchdog timer can be enabled at boot");
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                bootSupport = false;
                bootTimeout = 0;
            }

            // Subscription failure makes the whole watchdog unsupported, because suspend and
            // resume could not be tracked.
            try
            {
                WqlEventQuery query = new WqlEventQuery("Win32_PowerManagementEvent");
                powerEventWatcher = new ManagementEventWatcher(query);
                powerEventWatcher.EventArrived += new EventArrivedEventHandler(PowerManagementEventHandler);
                powerEventWatcher.Start();
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("Error attempting to subscribe to power management events. The watchdog timer cannot be supported without the ability to receive power management events.");
                LoggerBase<Logger>.TraceError(ex.ToString());
                status |= WatchdogStatus.NotSupported;
                return;
            }

            LoggerBase<Logger>.Trace("Initialized watchdog");
            // Initialized is set before the running check because Start, called below, throws
            // InvalidOperationException without it.
            status |= WatchdogStatus.Initialized;

            try
            {
                int running;
                uint currentTimeout, remaining;
                watchdogControl.WdtIsRunning(out running, out currentTimeout, out remaining);
                if (running != 0)
                {
                    LoggerBase<Logger>.Trace("Watchdog timer is already running");
                    status |= WatchdogStatus.Running;
                }
            }
            catch (Exception ex)
            {
                LoggerBase<Logger>.TraceError("ERROR attempting to determine if the watchdog timer is running");
                LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
            }

            // A watchdog found already running, for example one left enabled at boot, is taken
            // over and restarted with this instance's timeout so pinging begins.
            if ((status & WatchdogStatus.Running) != 0)
            {
                if (bootSupport)
                {
                    try
                    {
                        watchdogControl.ClaimWdtControl();
                    }
                    catch (Exception ex)
                    {
                        LoggerBase<Logger>.TraceError("ERROR attempting to claim control of the watchdog timer");
                        LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                    }
                }
                else
                {
                    LoggerBase<Logger>.TraceWarn("Watchdog timer is already enabled but does not support being enabled at boot.");
                }
                Start();
            }
            LoggerBase<Logger>.Trace("Initialization complete");
        }

        /// <summary>
        /// Requires a successful Init; does nothing if the watchdog is unsupported. If already
        /// running it stops first, then starts the hardware with the fitted timeout and enables the
        /// ping timer.
        /// </summary>
        private void Start()
        {
            if ((status & WatchdogStatus.NotSupported) == WatchdogStatus.NotSupported)
            {
                LoggerBase<Logger>.TraceWarn("Watchdog is not supported");
                return;
            }
            if ((status & WatchdogStatus.Initialized) != WatchdogStatus.Initialized)
            {
                string message = "Watchdog is not initialized";
                LoggerBase<Logger>.TraceError(message);
                throw new InvalidOperationException(message);
            }

            LoggerBase<Logger>.Trace("Starting the watchdog");
            if ((status & WatchdogStatus.Running) == WatchdogStatus.Running)
            {
                LoggerBase<Logger>.Trace("Stopping the watchdog before restarting");
                Stop();
            }

            // Holding this lock during WdtStart keeps Ping and the suspend handler from reading or
            // using the hardware mid-start.
            lock (watchdogControl)
            {
                try
                {
                    watchdogControl.WdtStart(watchdogTimeout, 0);
                }
                catch (Exception ex)
                {
                    LoggerBase<Logger>.TraceError("ERROR starting the watchdog timer");
                    LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                }
            }
            pingTimer.Enabled = true;
            LoggerBase<Logger>.Trace("Started the watchdog");
            status |= WatchdogStatus.Running;
        }

        /// <summary>
        /// Same preconditions as Start. It only calls WdtStop when the hardware reports it is
        /// running, then always disables the ping timer and clears the Running flag.
        /// </summary>
        private void Stop()
        {
            if ((status & WatchdogStatus.NotSupported) == WatchdogStatus.NotSupported)
            {
                LoggerBase<Logger>.TraceWarn("Watchdog is not supported");
                return;
            }
            if ((status & WatchdogStatus.Initialized) != WatchdogStatus.Initialized)
            {
                string message = "Watchdog is not initialized";
                LoggerBase<Logger>.TraceWarn(message);
                throw new InvalidOperationException(message);
            }

            LoggerBase<Logger>.Trace("Stopping the watchdog");
            lock (watchdogControl)
            {
                try
                {
                    int running = 0;
                    uint currentTimeout, remaining;
                    watchdogControl.WdtIsRunning(out running, out currentTimeout, out remaining);
                    if (running != 0)
                    {
                        watchdogControl.WdtStop();
                    }
                }
                catch (Exception ex)
                {
                    LoggerBase<Logger>.TraceError("ERROR stopping watchdog timer");
                    LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                }
            }
            pingTimer.Enabled = false;
            LoggerBase<Logger>.Trace("Stopped the watchdog");
            status &= ~WatchdogStatus.Running;
        }

        /// <summary>
        /// Throws NotSupportedException when the BIOS cannot hand the watchdog to the OS. The
        /// EnabledForNextBoot flag is never cleared here, so repeated calls after the first return
        /// without another request.
        /// </summary>
        public void EnableOnNextBoot()
        {
            if ((status & WatchdogStatus.NotSupported) == WatchdogStatus.NotSupported)
            {
                LoggerBase<Logger>.TraceWarn("Watchdog is not supported");
                return;
            }
            if ((status & WatchdogStatus.Initialized) != WatchdogStatus.Initialized)
            {
                string message = "Watchdog is not initialized";
                LoggerBase<Logger>.TraceWarn(message);
                throw new InvalidOperationException(message);
            }
            if (!bootSupport)
            {
                string message = "Watchdog does not support enabling at boot";
                LoggerBase<Logger>.TraceWarn(message);
                throw new NotSupportedException(message);
            }
            if ((status & WatchdogStatus.EnabledForNextBoot) == WatchdogStatus.EnabledForNextBoot)
            {
                LoggerBase<Logger>.Trace("Watchdog is already enabled for the next boot");
                return;
            }

            LoggerBase<Logger>.Trace("Enabling watchdog on next boot");
            lock (watchdogControl)
            {
                try
                {
                    // The BIOS request takes whole seconds: 600000 ms becomes 600, and a
                    // fractional second is truncated by the cast.
                    uint seconds = (uint)TimeSpan.FromMilliseconds(bootTimeout).TotalSeconds;
                    watchdogControl.RequestBiosToOsWdt(seconds);
                }
                catch (Exception ex)
                {
                    LoggerBase<Logger>.TraceError("ERROR enabling the watchdog timer for next boot");
                    LoggerBase<Logger>.TraceError(LogTools.ExceptionDump(ex));
                }
            }
            LoggerBase<Logger>.Trace("Enabled watchdog on next boot");
            status |= WatchdogStatus.EnabledForNextBoot;
        }
    }
}
