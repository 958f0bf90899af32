/*
 * Binds a boolean input parameter to a check box. While the client is connected, parameter value
 * changes set IsChecked. ResetStateAtBoot shows the tuning service's default value instead of the
 * current one. Disconnect detaches the Checked and Unchecked handlers before the base cleanup.
 */
using System;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.SELRITIA.Logging;

using System.Windows.Controls;

namespace Intel.SELRITIA.Delegation
{
    public class CheckBoxParameterDelegation<PT> :
        InputParameterDelegation<PT, CheckBox, bool>
        where PT : IParameterInput<bool>
    {
        #region Disconnect
        public override void Disconnect()
        {
            // Detaches run before base.Disconnect because the base clears m_objControl, after
            // which the events could no longer be reached.
            if (m_objControlEventHandler != null)
            {
                m_objControl.Checked -= m_objControlEventHandler;
                m_objControlEventHandler = null;
            }

            if (m_objControlEventHandlerUnChecked != null)
            {
                m_objControl.Unchecked -= m_objControlEventHandlerUnChecked;
                m_objControlEventHandlerUnChecked = null;
            }

            base.Disconnect();
        }
        #endregion

        #region ResetStateAtBoot
        public override void ResetStateAtBoot()
        {
            // GetDefaultValue's result is cast to Boolean; a non-bool or null result throws, is
            // logged, and leaves the check box unchanged.
            try
            {
                // Use default values instead of actual in this case
                m_objControl.IsChecked = (Boolean)m_objClient.PerfTune.ManualTune.GetDefaultValue(m_objParameter);
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }
        #endregion

        #region Parameter_OnValueChanged
        protected override void Parameter_OnValueChanged(IParameterReader<bool> objSender, bool bNewValue)
        {
            // Updates while disconnected are dropped, so the check box keeps its last state.
            if (m_objClient.IsConnected)
            {
                m_objControl.IsChecked = bNewValue;
            }
        }
        #endregion
    }
}
