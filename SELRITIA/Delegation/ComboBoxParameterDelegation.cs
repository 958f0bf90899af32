/*
 * Binds a discrete input parameter to a WPF ComboBox whose items are the parameter's supported
 * values. While the client is connected, value and proposed-value changes move the selection to
 * the matching item. A new supported-values list rebuilds the items and reselects the proposed
 * value. Boot reset picks the first item for XMP selections and the service default otherwise, and
 * Disconnect detaches the SelectionChanged handler before base teardown.
 */
namespace Intel.SELRITIA.Delegation
{
   // Tune POC
   using Tuning = Intel.PerfTune.Public;

   // WPF
   using Controls = System.Windows.Controls;

   // System
   using Collections = System.Collections;

   using GenericParameters = Intel.GenericParameters;
   using GenericParametersInput = Intel.GenericParameters.Input;
   using GenericParametersReadOnly = Intel.GenericParameters.ReadOnly;

   /// <summary>
   /// Combobox parameter delegation
   /// </summary>
   public class ComboBoxParameterDelegation<PT, T> : InputDiscreteParameterDelegation<PT, Controls.ComboBox, T>
      where PT : GenericParametersInput.IParameterInputDiscrete<T>
      where T : System.IComparable
   {
      #region Members

      /// <summary>
      /// Kept so Disconnect can remove the same delegate; it is nulled afterwards so a second
      /// Disconnect skips it.
      /// </summary>
      protected Controls.SelectionChangedEventHandler m_objControlEventHandler;

      #endregion

      #region Methods
      public override void Disconnect()
      {
         if (null != m_objControlEventHandler)
         {
            m_objControl.SelectionChanged -= m_objControlEventHandler;
            m_objControlEventHandler = null;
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
            // Handle 2 different types of comboboxes. One that starts off with a default item (eg. XMP)
            if (m_objParameter is GenericParametersInput.IParameterInputDiscrete<Tuning.XmpSelection>)
            {
               // Selects the first entry without asking the service for a default.
               m_objControl.SelectedIndex = 0;
            }
            else
            {
               // IndexOf returns -1 when the default is not among the items, which leaves the
               // ComboBox with no selection.
               m_objControl.SelectedIndex = m_objControl.Items.IndexOf(((Tuning.IManualTuneReader)m_objClient.PerfTune.ManualTune).GetDefaultValue(m_objParameter));
            }
         }
         catch (System.Exception objE)
         {
            SELRITIA.Logging.LoggerProxy.LogException(Resource.Error, objE);
         }
      }

      /// <summary>
      /// Parameters the on value changed.
      /// </summary>
      /// <param name="objSender">The sender.</param>
      /// <param name="objNewValue">The new value.</param>
      protected override void Parameter_OnValueChanged(GenericParametersReadOnly.IParameterReader<T> objSender, T objNewValue)
      {
         if (m_objClient.IsConnected)
         {
            // An unknown value likewise gives -1 and clears the selection.
            m_objControl.SelectedIndex = m_objControl.Items.IndexOf(objNewValue);
         }
      }

      /// <summary>
      /// Parameters the on proposed value changed.
      /// </summary>
      /// <param name="objSender">The sender.</param>
      /// <param name="objNewValue">The new value.</param>
      protected override void Parameter_OnProposedValueChanged(GenericParametersReadOnly.IParameterReader<T> objSender, T objNewValue)
      {
         if (m_objClient.IsConnected)
         {
            m_objControl.SelectedIndex = m_objControl.Items.IndexOf(objNewValue);
         }
      }

      /// <summary>
      /// Parameters the on supported values changed.
      /// </summary>
      /// <param name="objSender">The sender.</param>
      /// <param name="objNewValues">The new values.</param>
      protected override void Parameter_OnSupportedValuesChanged(GenericParametersReadOnly.IParameterReaderDiscrete<T> objSender, Collections.ObjectModel.ReadOnlyCollection<T> objNewValues)
      {
         if (m_objClient.IsConnected == false)
         {
            return;
         }

         int iSelectedIndex = 0;
         try
         {
            // Base runs before the items are rebuilt; an empty list leaves the ComboBox with no
            // items and no selection.
            base.Parameter_OnSupportedValuesChanged(objSender, objNewValues);
            m_objControl.Items.Clear();
            if (0 >= objNewValues.Count)
            {
               return;
            }

            foreach (T objItem in objNewValues)
            {
               m_objControl.Items.Add(objItem);
            }

            // Only a positive index is taken, since 0 is already the fallback. For example, with
            // items A, B and C a proposed C selects index 2, while a proposed value not in the
            // list selects A.
            if (0 < m_objControl.Items.IndexOf(objSender.ProposedValue))
            {
               iSelectedIndex = m_objControl.Items.IndexOf(objSender.ProposedValue);
            }
            m_objControl.SelectedIndex = iSelectedIndex;
         }
         catch (System.Exception objE)
         {
            Logging.LoggerProxy.LogException(Resource.Error, objE);
         }
      }
      #endregion
   }
}
