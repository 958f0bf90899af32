/*
 * Shows a read-only parameter's value as formatted text in a WPF Label. Each instance renders once
 * when constructed and again on every value change while the client is connected. The text comes
 * from the actual value or the proposed value, is parsed as a float, divided by a conversion
 * factor and passed through the format string. If parsing or formatting fails, the label falls
 * back to the text that was read.
 */
namespace Intel.SELRITIA.Delegation
{
   // WPF
   using Controls = System.Windows.Controls;

   // System
   using System.Text;

   using GenericParameters = Intel.GenericParameters;
   using GenericParametersReadOnly = Intel.GenericParameters.ReadOnly;

   public class LabelParameterDelegation<PT, T> : ReaderParameterDelegation<PT, Controls.Label, T>
      where PT : GenericParametersReadOnly.IParameterReader<T>
      where T : System.IComparable
   {
      #region Members

      /// <summary>
      /// Divisor applied to the parsed value before formatting; the constructors without it use
      /// 1.0, which leaves the value unchanged.
      /// </summary>
      private float m_fConversionFactor;

      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="LabelParameterDelegation&lt;PT, T&gt;"/> class.
      /// </summary>
      /// <param name="strFormat">The string format.</param>
      public LabelParameterDelegation(Intel.PerfTune.Client.PerfTuneClient objClient, PT objParameter, string strFormat, Controls.Label objLabel)
         : base(objClient, objParameter, strFormat, objLabel)
      {
         m_fConversionFactor = 1.0F;
         // Renders at once so the label is filled before any change event arrives.
         OnValueChanged();
      }

      public LabelParameterDelegation(Intel.PerfTune.Client.PerfTuneClient objClient, PT objParameter, string strFormat, Controls.Label objLabel, bool bReadActualValue)
         : base(objClient, objParameter, strFormat, objLabel, bReadActualValue)
      {
         m_fConversionFactor = 1.0F;
         OnValueChanged();
      }

      public LabelParameterDelegation(Intel.PerfTune.Client.PerfTuneClient objClient, PT objParameter, string strFormat, Controls.Label objLabel, float fConversionFactor, bool bReadActualValue)
         : base(objClient, objParameter, strFormat, objLabel, bReadActualValue)
      {
         m_fConversionFactor = fConversionFactor;
         OnValueChanged();
      }

      #endregion

      #region Methods

      /// <summary>
      /// Parameters the on value changed.
      /// </summary>
      /// <param name="objSender">The sender.</param>
      /// <param name="objNewValue">The new value.</param>
      protected override void Parameter_OnValueChanged(GenericParametersReadOnly.IParameterReader<T> objSender, T objNewValue)
      {
         if (m_objClient.IsConnected)
         {
            OnValueChanged();
         }
      }

      private void OnValueChanged()
      {
         string strBuffer = "";
         float fParamValue = 0.0F;
         try
         {
            // The actual value is used only when it was requested and is present; otherwise the
            // proposed value is shown.
            if (m_bReadActualValue == true)
            {
               if (null != m_objParameter.Value)
               {
                  strBuffer = m_objParameter.Value.ToString();
               }
               else
               {
                  strBuffer = m_objParameter.ProposedValue.ToString(); 
               }
            }
            else
            {
               strBuffer = m_objParameter.ProposedValue.ToString();
            }
            // Parsing uses the current culture; non-numeric text throws here and is handled by the
            // fallback below.
            fParamValue = float.Parse(strBuffer);
            UpdateLabel(fParamValue);
         }
         catch (System.Exception objE)
         {
            Logging.LoggerProxy.LogException(Resource.Error, objE);
            // The fallback shows the text that was read, and it is formatted
            // without the conversion factor.
            UpdateLabel(strBuffer);
         }
      }

      /// <summary>
      /// Updates the label.
      /// </summary>
      /// <param name="fNewValue">The new value.</param>
      private void UpdateLabel(float fNewValue)
      {
         StringBuilder objStringBuilder = new StringBuilder();
         // Example: a value of 2500 with a factor of 1000 and format {0:F1} becomes 2.5.
         fNewValue /= m_fConversionFactor;
         // There is no guard on the format here: a null format throws, which sends OnValueChanged
         // to its string fallback.
         objStringBuilder.AppendFormat(m_strFormat, fNewValue);
         m_objControl.Content = objStringBuilder.ToString();
      }

      /// <summary>
      /// Updates the label.
      /// </summary>
      /// <param name="strNewValue">The new value.</param>
      private void UpdateLabel(string strNewValue)
      {
         try
         {
            // A null or empty format shows the raw text; errors are logged and leave the previous
            // content.
            if (m_strFormat == null || m_strFormat.Length == 0)
            {
               m_objControl.Content = strNewValue;
            }
            else
            {
               StringBuilder objStringBuilder = new StringBuilder();
               objStringBuilder.AppendFormat(m_strFormat, strNewValue);
               m_objControl.Content = objStringBuilder.ToString();
            }
         }
         catch (System.Exception objE)
         {
            SELRITIA.Logging.LoggerProxy.LogException(Resource.Error, objE);
         }
      }
      #endregion
   }
}
