/*
 * Binds a float continuous numeric parameter to a slider. The constructor copies writability,
 * minimum, maximum and proposed value into the slider, all truncated to int. It stores the
 * proposed value as the cached value and hooks the slider's ValueChanged. When the user moves the
 * slider, the rounded value is written straight to the parameter (auto-apply) or cached for Apply.
 * Parameter minimum and maximum changes update the slider range while the client is connected.
 */
using System;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;
using System.Windows.Controls;

namespace Intel.SELRITIA.Delegation
{
    public class SliderParameterDelegation<T> :
        InputContinuousNumericParameterDelegation<IParameterInputContinuousNumeric<float>, Slider, float>
        where T : System.IComparable
    {
        #region Constructor
        public SliderParameterDelegation(PerfTuneClient objClient, IParameterInputContinuousNumeric<float> objParameter, Slider objControl, bool bAutoApply)
            : base(objClient, objParameter, objControl, bAutoApply)
        {
            try
            {
                // sync min, max and current selection
                m_objControl.IsEnabled = objParameter.IsValueWritable;
                // The int cast truncates toward zero, so a minimum of 2.7 gives a slider minimum
                // of 2.
                m_objControl.Minimum = (int)m_objParameter.Minimum;
                m_objControl.Maximum = (int)m_objParameter.Maximum;
                m_objControl.Value = (int)objParameter.ProposedValue;

                // Store Last applied Value
                this.m_objCachedControlValue = (int)objParameter.ProposedValue;

                // The base constructor left this field null, so at construction the else branch
                // assigns the handler; the removal branch keeps the same handler from being
                // attached twice.
                if (m_objControlEventHandler != null)
                {
                    m_objControl.ValueChanged -= m_objControlEventHandler;
                }
                else
                {
                    // Parameter_OnValueChanged(object, EventArgs) fits
                    // RoutedPropertyChangedEventHandler<double> because delegate parameters are
                    // contravariant.
                    m_objControlEventHandler = Parameter_OnValueChanged;
                }
                m_objControl.ValueChanged += m_objControlEventHandler;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }
        #endregion

        #region Disconnect
        public override void Disconnect()
        {
            try 
            {
                if (m_objControlEventHandler != null)
                {
                    m_objControl.ValueChanged -= m_objControlEventHandler;
                    m_objControlEventHandler = null;
                }

                // Called inside the try so a failure in it is logged.
                base.Disconnect();
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }

            // Runs again after the try. After a successful first pass the handler and the
            // parameter are already null, so this second pass changes nothing.
            base.Disconnect();
        }
        #endregion

        public override void ResetStateAtBoot()
        {
            // Convert.ToInt32 rounds halves to even, so a default of 2.5 puts the slider at 2.
            try
            {
                // Use default values instead of actual in this case
                this.m_objControl.Value = Convert.ToInt32( m_objClient.PerfTune.ManualTune.GetDefaultValue( m_objParameter ) );
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }

        #region Parameter_OnValueChanged
        protected override void Parameter_OnMinimumChanged(IParameterReaderContinuousNumeric<float> objSender, float fNewValue)
        {
            if (m_objClient.IsConnected)
            {
                m_objControl.Minimum = (int)fNewValue;
            }
        }

        protected override void Parameter_OnMaximumChanged(IParameterReaderContinuousNumeric<float> objSender, float fNewValue)
        {
            if (m_objClient.IsConnected)
            {
                m_objControl.Maximum = (int)fNewValue;
            }
        }

        /// <summary>
        /// Runs on every slider move. Nothing happens while the client is disconnected, after
        /// Disconnect (parameter null), when the parameter is read-only, or when the slider value
        /// is outside the parameter's truncated bounds.
        /// </summary>
        private void Parameter_OnValueChanged(object objSender, EventArgs objEventArgs)
        {
            if (!m_objClient.IsConnected)
            {
                return;
            }
            
            // Bounds are truncated before the check: a minimum of 10.5 becomes 10, so a slider
            // value of 10 is accepted.
            if (m_objParameter != null && m_objParameter.IsValueWritable && m_objControl.Value >= (int)m_objParameter.Minimum && m_objControl.Value <= (int)m_objParameter.Maximum)
            {
                if (m_bAutoApply)
                {
                    // Math.Round rounds halves to even, so 12.5 is written as 12 and 13.5 as 14.
                    this.m_objParameter.Value = (Single)Math.Round(this.m_objControl.Value);
                }
                else
                {
                    // store locally for apply at a later point
                    this.m_objCachedControlValue = (Single)Math.Round(this.m_objControl.Value);
                }
            }
        }
        #endregion
    }
}
