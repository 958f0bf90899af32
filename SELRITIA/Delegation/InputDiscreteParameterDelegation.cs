/*
 * Base for controls bound to a discrete input parameter, one that offers a list of supported
 * values. The constructor registers a ParameterEventHandlerWpfForm that sends changes of the
 * value, proposed value, writability and supported values to virtual hooks. Only the writability
 * hook has default behaviour: it copies the flag into the control's IsEnabled while the client is
 * connected. The other hooks are empty and are for derived classes such as the time-span combo
 * box. Disconnect disposes that handler and then calls the base cleanup.
 */
using System;
using System.Collections.ObjectModel;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;

using System.Windows.Controls;

namespace Intel.SELRITIA.Delegation
{
    /// <summary>
    /// This delegation contains common functions for input parameter with it's Value property 
    /// and a custom SupportedValues property. Which is the case for most parameters (except the timespans) 
    /// </summary>
    public abstract class InputDiscreteParameterDelegation<PT, CT, T> :
        ParameterDelegation<PT, CT, T>
        where PT: IParameterInputDiscrete<T>
        where CT: System.Windows.Controls.Control
        where T: System.IComparable
    {
        #region protected members

        /// <summary>
        /// Private subscription holder; this class creates it in the constructor and only its
        /// Disconnect releases it.
        /// </summary>
        private ParameterEventHandlerWpfForm<T> m_objParameterEventHandler;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Constructor for the Combobox
        /// This class uses some specific events 
        /// basically all of this parameter's events WITHIN constructor
        /// do NOT code anything here!
        /// </summary>
        /// <param name="objClient"></param>
        /// <param name="objParameter"></param>
        /// <param name="objControl"></param>
        public InputDiscreteParameterDelegation(PerfTuneClient objClient, PT objParameter, CT objControl, bool bAutoApply)
            : base(objClient, objParameter, objControl, bAutoApply)
        {
            // Registration uses the constructor argument objParameter, which is the same object
            // the base just stored in m_objParameter. A failure is logged and leaves the handler
            // null.
            try
            {
                // Register event handlers for events when the value changes
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<T>(
                    m_objClient, objParameter, 
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnValueChanged), 
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnProposedValueChanged),
                    new DelegatePropertyChanged<IParameterInput, bool>(Parameter_OnIsValueWritableChanged), 
                    new DelegatePropertyChanged<IParameterReaderDiscrete<T>, ReadOnlyCollection<T>>(Parameter_OnSupportedValuesChanged), 
                    m_objControl);
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        #endregion

        public override void Disconnect()
        {
            try
            {
                if (m_objParameterEventHandler != null)
                {
                    m_objParameterEventHandler.Dispose();
                    m_objParameterEventHandler = null;
                }
            }
            catch (Exception objException) 
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }

            // Reached even when disposing the handler threw, so the references are always cleared.
            base.Disconnect();
        }

        #region virtual functions - derived class must implement or handle with base class implementation
        /// <summary>
        /// Uses IsValueWriteable to set IsEnabled 
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="bNewValue"></param>
        virtual protected void Parameter_OnIsValueWritableChanged(IParameterInput objSender, bool bNewValue)
        {
            // Writability changes while disconnected are dropped; IsEnabled stays as it was.
            if (m_objClient.IsConnected)
            {
                m_objControl.IsEnabled = bNewValue;
            }
        }

        virtual protected void Parameter_OnValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
        }

        /// <summary>
        /// Empty hook for proposed-value changes; the registered handler calls it with the new
        /// value.
        /// </summary>
        virtual protected void Parameter_OnProposedValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
        }

        /// <summary>
        /// Receives the whole new supported-value collection, so an override rebuilds the control's
        /// items rather than patching them.
        /// </summary>
        virtual protected void Parameter_OnSupportedValuesChanged(IParameterReaderDiscrete<T> objSender, ReadOnlyCollection<T> newValueCollection)
        {
        }

        #endregion
    }
}
