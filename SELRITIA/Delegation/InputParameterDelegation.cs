/*
 * Base for button-like controls bound to an input parameter. The constructor registers a
 * ParameterEventHandlerWpfForm for value changes and writability changes and passes null for the
 * proposed-value callback. The control is handed over cast to Control. Two routed-event handler
 * fields, one for checked and one for unchecked, are left for derived classes to fill and detach.
 * Disconnect disposes the parameter handler and then lets the base class clear the parameter,
 * control and lock references.
 */
using System;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;
using System.Windows.Controls;
using System.Windows;

namespace Intel.SELRITIA.Delegation
{
    /// <summary>
    /// main class for all general functions of an input parameter that is used with
    /// a control that is a button
    /// </summary>
    public abstract class InputParameterDelegation<PT, CT, T> :
        ParameterDelegation<PT, CT, T>
        where PT: IParameterInput<T>
        where CT: System.Windows.Controls.Control
        where T: System.IComparable
    {
        #region protected members

        /// <summary>
        /// Private, so derived classes cannot replace or reach it; only this class's Disconnect
        /// releases it.
        /// </summary>
        private ParameterEventHandlerWpfForm<T> m_objParameterEventHandler;

        /// <summary>
        /// Implementation specific event handler for the control, this is set by derived class.
        /// </summary>
        protected System.Windows.RoutedEventHandler m_objControlEventHandler;
        /// <summary>
        /// Separate field because Checked and Unchecked are distinct events;
        /// CheckBoxParameterDelegation detaches each one from its own event.
        /// </summary>
        protected System.Windows.RoutedEventHandler m_objControlEventHandlerUnChecked;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// This class uses some specific events 
        /// basically all of this parameter's events WITHIN constructor
        /// do NOT code anything here!
        /// </summary>
        /// <param name="objClient"></param>
        /// <param name="objParameter"></param>
        /// <param name="objControl"></param>
        public InputParameterDelegation(PerfTuneClient objClient, PT objParameter, CT objControl, bool bAutoApply)
            : base(objClient, objParameter, objControl, bAutoApply)
        {
            // default - all derived classes should fill this with its own event handler
            m_objParameterEventHandler = null;
            m_objControlEventHandler = null;
            m_objControlEventHandlerUnChecked = null;

            // A failure here is logged and leaves m_objParameterEventHandler null, so the control
            // gets no parameter updates but Disconnect still works.
            try
            {
                // Register event handlers for events when the value changes
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<T>(
                    m_objClient, (IParameterInput<T>)m_objParameter, 
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnValueChanged), 
                    null, 
                    new DelegatePropertyChanged<IParameterInput, bool>( Parameter_OnIsValueWritableChanged ),
                    (System.Windows.Controls.Control)m_objControl);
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
            catch( Exception objException )
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
            
            // Runs even if disposing the handler threw, because the exception is caught above.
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
            // Ignores writability changes while the client is disconnected, so IsEnabled can lag
            // until the next change arrives.
            if (m_objClient.IsConnected)
            {
                m_objControl.IsEnabled = bNewValue;
            }
        }

        /// <summary>
        /// Empty hook called with each new parameter value; CheckBoxParameterDelegation overrides
        /// it to set IsChecked.
        /// </summary>
        virtual protected void Parameter_OnValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
        }

        #endregion
    }
}
