/*
 * Shows a read-only numeric parameter as a progress bar plus a text label. The label is the
 * control passed to the base class, and the progress bar is kept in a field of its own. Each
 * constructor syncs both controls once. After that, every value-change callback repeats the sync,
 * but only while the client is connected. A sync reads the actual or proposed value depending on
 * m_bReadActualValue, converts it to float through its string form, and writes it to the bar and
 * the formatted label.
 */
using System;
using System.Windows.Controls;
using System.Text;

using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Delegation
{
    public class ProgressBarParameterDelegation<PT, T> :
        ReaderParameterDelegation<PT, Label, T>
        where PT : IParameterReader<T>
        where T : System.IComparable
    {
        #region protected members

        protected ProgressBar m_objProgressBar;

        #endregion

        public ProgressBarParameterDelegation(PerfTuneClient objClient, PT objParameter, string strFormat, ProgressBar objControl, Label objLabel)
            : base(objClient,
            objParameter,
            strFormat,
            objLabel)
        {
            this.m_objProgressBar = objControl;

            // Fills both controls right away instead of leaving them blank until the first change
            // callback.
            OnValueChanged();
        }

        public ProgressBarParameterDelegation(PerfTuneClient objClient, PT objParameter, string strFormat, ProgressBar objControl, Label objLabel, bool bReadActualValue)
            : base(objClient,
            objParameter,
            strFormat,
            objLabel,
            bReadActualValue)
        {
            this.m_objProgressBar = objControl;

            OnValueChanged();
        }

        protected override void Parameter_OnValueChanged(IParameterReader<T> objSender, T objNewValue)
        {
            // Callbacks that arrive while the client is disconnected are dropped, so the controls
            // keep their last shown value.
            if (m_objClient.IsConnected)
            {
                OnValueChanged();
            }
        }

        #region private members

        private void OnValueChanged()
        {
            try
            {
                String strValue = "";
                if (m_bReadActualValue)
                {
                    strValue = m_objParameter.Value.ToString();
                }
                else
                {
                    strValue = m_objParameter.ProposedValue.ToString();
                }

                // float.Parse uses the current culture; a value whose text is not a number throws,
                // is logged below, and leaves both controls as they were. Example: a value of 42
                // gives "42" and then 42f.
                float fTemp = float.Parse(strValue);

                UpdateControls(fTemp);
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        private void UpdateControls(float fNewValue)
        {
            // Only the lower bound is set here; the bar's Maximum is whatever it already holds, so
            // values above it are clamped by the bar.
            m_objProgressBar.Minimum = 0;

            StringBuilder sbContent = new StringBuilder();

            try
            {
                m_objProgressBar.Value = fNewValue;

                // With a format of "{0} %" and 42 this gives "42 %"; if formatting throws, the bar
                // has already taken the new value at the line above but the label keeps its old
                // text.
                sbContent.AppendFormat(m_strFormat, fNewValue);

                m_objControl.Content = sbContent.ToString();
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        #endregion
    }
}
