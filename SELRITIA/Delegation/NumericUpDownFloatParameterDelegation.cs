/*
 * Binds a float continuous parameter to a NumericUpDown spinner and shows every bound and boot
 * default as an absolute value. Range changes from the parameter reach the control only while the
 * client is connected. Disconnect detaches the spinner's ValueChanged handler before base
 * teardown.
 */
namespace Intel.SELRITIA.Delegation
{
   public class NumericUpDownFloatParameterDelegation<PT> : InputContinuousNumericParameterDelegation<PT, SELRITIA.CustomControls.NumericUpDown, float>
      where PT : GenericParameters.Input.IParameterInputContinuousNumeric<float>
   {
      #region Members
      private bool m_bIsPECI;
      #endregion

      #region Constructors
      #endregion
      #region Destructors
      #endregion

      #region Methods
      public override void Disconnect()
      {
         try
         {
            // The handler is nulled after removal so a repeated Disconnect does not try to detach
            // it again.
            if (null != m_objControlEventHandler)
            {
               m_objControl.ValueChanged -= m_objControlEventHandler;
               m_objControlEventHandler = null;
            }
            base.Disconnect();
         }
         catch (System.Exception objE)
         {
            SELRITIA.Logging.LoggerProxy.LogException(Resource.Error, objE);
         }
         base.Disconnect();
      }

      /// <summary>
      /// Resets the state at boot.
      /// </summary>
      public override void ResetStateAtBoot()
      {
         try
         {
            // Math.Abs drops the sign of the default, so a default of -3.6 shows as 3.6; a failure
            // is only logged and leaves the spinner as it was.
            m_objControl.Value = System.Math.Abs(System.Convert.ToSingle(((Intel.PerfTune.Public.IManualTuneReader)m_objClient.PerfTune.ManualTune).GetDefaultValue(m_objParameter)));
         }
         catch (System.Exception objE)
         {
            SELRITIA.Logging.LoggerProxy.LogException(Resource.Error, objE);
         }
      }

      protected override void Parameter_OnMinimumChanged(GenericParameters.ReadOnly.IParameterReaderContinuousNumeric<float> objSender, float fNewValue)
      {
         if (m_objClient.IsConnected)
         {
            // The spinner gets the absolute bound, while base receives the signed value unchanged.
            m_objControl.Minimum = System.Math.Abs(fNewValue);
            base.Parameter_OnMinimumChanged(objSender, fNewValue);
         }
      }

      protected override void Parameter_OnMaximumChanged(GenericParameters.ReadOnly.IParameterReaderContinuousNumeric<float> objSender, float fNewValue)
      {
         if (m_objClient.IsConnected)
         {
            m_objControl.Maximum = System.Math.Abs(fNewValue);
            base.Parameter_OnMaximumChanged(objSender, fNewValue);
         }
      }
      #endregion
   }
}
