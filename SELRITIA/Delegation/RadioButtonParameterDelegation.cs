/*
 * Ties one radio button to one value of an input parameter. The button is checked while the
 * parameter's value equals its check value and unchecked otherwise, and Disconnect detaches its
 * Checked handler.
 */
namespace Intel.SELRITIA.Delegation
{
   // WPF
   using Controls = System.Windows.Controls;

   using GenericParameters = Intel.GenericParameters;
   using GenericParametersReadOnly = Intel.GenericParameters.ReadOnly;
   using GenericParametersInput = Intel.GenericParameters.Input;

   public class RadioButtonParameterDelegation<T, PT> : InputParameterDelegation<PT, Controls.RadioButton, T>
      where T : System.IComparable
      where PT : GenericParametersInput.IParameterInput<T>
   {
      #region Members

      /// <summary>
      /// The value this button stands for, compared with CompareTo.
      /// </summary>
      private T m_objCheckValue;

      #endregion

      #region Methods
      public override void Disconnect()
      {
         if (null != m_objControlEventHandler)
         {
            m_objControl.Checked -= m_objControlEventHandler;
            m_objControlEventHandler = null;
         }
         base.Disconnect();
      }

      /// <summary>
      /// Parameters_s the on value changed.
      /// </summary>
      /// <param name="objSender">The obj sender.</param>
      /// <param name="objNewValue">New value of the obj.</param>
      protected override void Parameter_OnValueChanged(GenericParametersReadOnly.IParameterReader<T> objSender, T objNewValue)
      {
         if (m_objClient.IsConnected)
         {
            // Sets IsChecked to false as well as true, so a button clears itself when the
            // parameter moves to another value.
            m_objControl.IsChecked = 0 == m_objCheckValue.CompareTo(objNewValue);
         }
      }
      #endregion
   }
}
