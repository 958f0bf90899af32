/*
 * Base for read-only delegations, which only show a parameter and never write it, so the base is
 * always built with auto-apply false. Both constructors store a format string and register a
 * ParameterEventHandlerWpfForm. That handler passes value changes of the parameter to the
 * Parameter_OnValueChanged hook and is also given the control. Disconnect disposes that handler
 * before the base class clears the parameter and control references.
 */
using System;
using System.Windows.Controls;

using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.GenericParameters.ReadOnly;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Delegation
{
    public abstract class ReaderParameterDelegation<PT, CT, T> :
        ParameterDelegation<PT, CT, T>
        where PT : IParameterReader<T>
        where CT : System.Windows.Controls.Control
        where T : System.IComparable
    {
        private ParameterEventHandlerWpfForm<T> m_objParameterEventHandler;

        #region protected members

        /// <summary>
        /// Composite format string that derived classes use to render the value; the progress bar
        /// delegation passes it to StringBuilder.AppendFormat with the value as argument {0}.
        /// </summary>
        protected String m_strFormat;

        #endregion

        public ReaderParameterDelegation(PerfTuneClient objClient, PT objParameter, string strFormat, CT objControl)
            : base(objClient, objParameter, objControl, false)
        {
            // A failure while registering is logged and not rethrown, so the object can exist
            // without a handler; the null check in Disconnect covers that case.
            try
            {
                m_strFormat = strFormat;

                // Register event handlers for events when the value changes
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<T>(
                    m_objClient, m_objParameter, 
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnValueChanged), 
                    m_objControl);

            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        public ReaderParameterDelegation(PerfTuneClient objClient, PT objParameter, string strFormat, CT objControl, bool bReadActualValue)
            : base (objClient, objParameter, objControl, false, bReadActualValue)
        {
            try
            {
                m_strFormat = strFormat;

                // Register event handlers for events when the value changes
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<T>(
                    m_objClient, m_objParameter,
                    new DelegatePropertyChanged<IParameterReader<T>, T>(Parameter_OnValueChanged),
                    m_objControl);

            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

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
            
            // Still reached when disposing the handler throws, because that exception is caught
            // and logged above.
            base.Disconnect();
        }

        /// <summary>
        /// Empty hook that the registered handler calls with the sender and new value; derived
        /// classes override it to refresh their controls.
        /// </summary>
        virtual protected void Parameter_OnValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
        }
    }
}
