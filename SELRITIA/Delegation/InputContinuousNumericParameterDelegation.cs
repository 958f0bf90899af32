/*
 * Base for controls bound to a continuous numeric parameter. Both constructors register a
 * ParameterEventHandlerWpfForm that sends changes of the value, proposed value, writability,
 * minimum and maximum to virtual hooks. The overload taking bReadActualValue passes null instead
 * of the proposed-value callback. Only the writability hook does something by default: it sets the
 * control's IsEnabled. Apply writes the cached control value when the parameter is writable.
 * Dispose is guarded by the lock and the disposed flag, then Disconnect disposes the handler
 * before the base class clears its references.
 */
using System;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;
using System.Windows.Controls;

namespace Intel.SELRITIA.Delegation
{
    /// <summary>
    /// This delegation contains common functions for Continous number parameter
    /// </summary>
    public abstract class InputContinuousNumericParameterDelegation<PT, CT, T> :
        ParameterDelegation<PT, CT, T>
        where PT: IParameterInputContinuousNumeric<T>
        where CT: System.Windows.Controls.Control
        where T: System.IComparable
    {
        #region protected members

        /// <summary>
        /// Owns the subscriptions to the parameter's change events; Disconnect disposes it and sets
        /// it to null.
        /// </summary>
        protected ParameterEventHandlerWpfForm<T> m_objParameterEventHandler;

        /// <summary>
        /// Implementation specific event handler for the control, this is set by derived class.
        /// </summary>
        protected System.Windows.RoutedPropertyChangedEventHandler<Double> m_objControlEventHandler;
        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Constructor for slider
        /// This class uses some specific events 
        /// basically all of this parameter's events WITHIN constructor
        /// do NOT code anything here!
        /// </summary>
        /// <param name="objClient"></param>
        /// <param name="objParameter"></param>
        /// <param name="objControl"></param>
        public InputContinuousNumericParameterDelegation(PerfTuneClient objClient, PT objParameter, CT objControl, bool bAutoApply)
            : base(objClient, objParameter, objControl, bAutoApply)
        {
            // default - all derived classes should fill this with its own event handler
            m_objParameterEventHandler = null;
            // Clearing both fields before the try means a failure inside it leaves them null,
            // which Disconnect treats as nothing to release. Derived constructors run after this,
            // so they always find m_objControlEventHandler null here.
            m_objControlEventHandler = null;
            
            try
            {
                // Register event handlers for events when the value changes
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<T>(
                    m_objClient, m_objParameter, 
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnValueChanged), 
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnProposedValueChanged),
                    new DelegatePropertyChanged<IParameterInput, bool>(Parameter_OnIsValueWritableChanged), 
                    new DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>, T>( Parameter_OnMinimumChanged ), 
                    new DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>, T>( Parameter_OnMaximumChanged ), 
                    m_objControl);
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        public InputContinuousNumericParameterDelegation(PerfTuneClient objClient, PT objParameter, CT objControl, bool bAutoApply, bool bReadActualValue)
            : base(objClient, objParameter, objControl, bAutoApply, bReadActualValue)
        {
            // default - all derived classes should fill this with its own event handler
            m_objParameterEventHandler = null;
            m_objControlEventHandler = null;

            // Differs from the other constructor only in passing null for the proposed-value
            // callback, so Parameter_OnProposedValueChanged is not wired on this path.
            try
            {
                // Register event handlers for events when the value changes
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<T>(
                    m_objClient, (IParameterInputContinuousNumeric<T>)m_objParameter,
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnValueChanged),
                    null,
                    new DelegatePropertyChanged<IParameterInput, bool>(Parameter_OnIsValueWritableChanged),
                    new DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>, T>(Parameter_OnMinimumChanged),
                    new DelegatePropertyChanged<IParameterReaderContinuousNumeric<T>, T>(Parameter_OnMaximumChanged),
                    m_objControl);
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        #endregion

        #region non-virtual functions
        public override void Apply()
        {
            try
            {
                // Skips the write when the parameter is read-only, so the cached value stays
                // pending. Example: a slider cached at 35 becomes Value = 35 on Apply only if
                // IsValueWritable is true.
                if (m_objParameter.IsValueWritable)
                {
                    m_objParameter.Value = this.m_objCachedControlValue;
                }
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        public override void Dispose()
        {
            // The flag is set under the lock before Disconnect runs, so only the first Dispose
            // call goes on to Disconnect; Disconnect itself runs outside the lock.
            lock (m_objLock)
            {
                if (m_bDisposed)
                {
                    return;
                }
                m_bDisposed = true;
            }
             
            // After this, the base Disconnect has set m_objLock to null.
            Disconnect();
        }

        public override void Disconnect()
        {
            try
            {
                // Exceptions from disposing the handler are logged, so base.Disconnect below still
                // clears the references.
                if (m_objParameterEventHandler != null)
                {
                    m_objParameterEventHandler.Dispose();
                    m_objParameterEventHandler = null;
                }
            }
            catch( Exception objException )
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
            
            base.Disconnect();
        }

        #endregion

        #region virtual functions - derived class must implement or handle with base class implementation
        /// <summary>
        /// Uses IsValueWriteable to set IsEnabled 
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="bNewValue"></param>
        virtual protected void Parameter_OnIsValueWritableChanged(IParameterInput objSender, bool bNewValue)
        {
            // Writability changes that arrive while the client is disconnected are dropped, so
            // IsEnabled keeps its old value until the next change.
            if (m_objClient.IsConnected)
            {
                m_objControl.IsEnabled = bNewValue;
            }
        }

        /// <summary>
        /// Empty hooks below receive the new value or bound from the registered handler; derived
        /// classes override the ones they need, such as the slider's minimum and maximum.
        /// </summary>
        virtual protected void Parameter_OnValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
        }

        virtual protected void Parameter_OnProposedValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
        }

        virtual protected void Parameter_OnMinimumChanged(IParameterReaderContinuousNumeric<T> objSender, T objNewValue)
        {
        }

        virtual protected void Parameter_OnMaximumChanged(IParameterReaderContinuousNumeric<T> objSender, T objNewValue)
        {
        }

        #endregion
    }
}
