/*
 * Base for conditions that depend on power state: it resolves IPowerManager, caches its battery
 * state and power mode, and keeps both current through the manager's change events. After each
 * change it stores the new value and asks the subclass, through OnPowerModeChanged, whether the
 * condition's result may have changed. Only a true answer raises Changed. Evaluate passes its
 * parameter straight to the subclass's PerformEvaluate, and Dispose detaches from the manager.
 */
using System;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;
using IoC = Intel.Utilities.IoC;

namespace Intel.PerfTune.Profiles
{
    public abstract class PowerConditionBase : 
        ICondition,
        IDisposable
    {
        #region Protected Properties
        protected IPowerManager PowerManager
        {
            get; private set;
        }
        protected BatteryStateInfo BatteryState
        {
            get; private set;
        }
        protected PowerModeInfo PowerMode
        {
            get; private set;
        }
        #endregion

        #region Constructors
        protected PowerConditionBase()
        {
            //
            // Get the Power Manager and start tracking Power State Changes
            //
            PowerManager = IoC.Resolve<IPowerManager>();
            PowerManager.BatteryStateChanged += powerManager_BatteryStateChanged;
            PowerManager.PowerModeChanged += powerManager_PowerModeChanged;

            //
            // Initialize the Current States for the Power Manager
            //
            BatteryState = PowerManager.BatteryState;
            PowerMode = PowerManager.PowerMode;
        }

        private void powerManager_PowerModeChanged(object sender, PowerModeChangeEventArgs e)
        {
            PowerMode = e.NewMode;
            if (OnPowerModeChanged())
            {
                OnChange();
            }
        }

        /// <summary>
        /// Battery changes go through the same OnPowerModeChanged check as mode changes, so a
        /// subclass decides in that one method whether either kind of update matters.
        /// </summary>
        private void powerManager_BatteryStateChanged(object sender, BatteryStateChangeEventArgs e)
        {
            BatteryState = e.NewState;
            if (OnPowerModeChanged())
            {
                OnChange();
            }
        }
        #endregion

        /// <summary>
        /// Called after BatteryState or PowerMode has been updated; returning true makes the base
        /// raise Changed to its listeners.
        /// </summary>
        protected abstract Boolean OnPowerModeChanged();
        protected abstract Boolean PerformEvaluate(String parameter);

        #region Private Fields
        private event EventHandler ConditionChanged;
        #endregion

        private void OnChange()
        {
            if (ConditionChanged != null)
            {
                ConditionChanged(this, new EventArgs());
            }
        }

        #region ICondition Members
        public Boolean Evaluate(String parameter)
        {
            //
            // Evaluate condition
            //
            return PerformEvaluate(parameter);
        }
       
        public event EventHandler Changed
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                ConditionChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                ConditionChanged -= value;
            }
        }
        #endregion

        protected virtual void Dispose(Boolean explicitDisposing)
        {
            if (explicitDisposing && PowerManager != null)
            {
                PowerManager.BatteryStateChanged -= powerManager_BatteryStateChanged;
                PowerManager.PowerModeChanged -= powerManager_PowerModeChanged;
                // Clearing the reference makes a second Dispose do nothing, since the check above
                // then fails.
                PowerManager = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
