/*
 * Shows the supported TimeSpan values of a discrete parameter in a combo box as "hh:mm - hh:mm"
 * range labels. When the supported values change, the items are rebuilt from a dictionary that
 * maps each label back to its TimeSpan. The selection then stays at the earlier index, or, if
 * nothing was selected, moves to the item whose span matches the proposed value. Value-change
 * callbacks are ignored. ResetStateAtBoot selects the service's default value, and Disconnect
 * detaches the SelectionChanged handler before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Public;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;

using System.Windows.Controls;

namespace Intel.SELRITIA.Delegation
{
    public class TimespanComboBoxParameterDelegation<PT> :
        InputDiscreteParameterDelegation<PT, ComboBox, TimeSpan>
        where PT : IParameterInputDiscrete<TimeSpan>
    {
        /// <summary>
        /// Handler for the combo box's SelectionChanged event; this class's Disconnect detaches it
        /// and sets it to null.
        /// </summary>
        protected System.Windows.Controls.SelectionChangedEventHandler m_objControlEventHandler;
        /// <summary>
        /// Maps each combo item, a label string, to the original TimeSpan so a chosen label can be
        /// turned back into a value; it is replaced on every non-empty supported-values change.
        /// </summary>
        protected IDictionary<Object, TimeSpan> m_objTimeDictionary;

        #region Disconnect
        public override void Disconnect()
        {
            if (m_objControlEventHandler != null)
            {
                m_objControl.SelectionChanged -= m_objControlEventHandler;
                m_objControlEventHandler = null;
            }

            base.Disconnect();
        }
        #endregion

        #region ResetStateAtBoot
        public override void ResetStateAtBoot()
        {
            // The default value is looked up among the spans in the dictionary; if it is not
            // found, the index stays -1 and the combo box ends up with no selection.
            try
            {
                // Use default values instead of actual in this case
                Object objDefaultValue = m_objClient.PerfTune.ManualTune.GetDefaultValue(m_objParameter);
                int iDefaultIndex = -1;
                if (m_objTimeDictionary != null)
                {
                    foreach (Object objDictionaryKey in m_objTimeDictionary.Keys)
                    {
                        if (m_objTimeDictionary[objDictionaryKey].Equals(objDefaultValue))
                        {
                            iDefaultIndex = m_objControl.Items.IndexOf(objDictionaryKey);
                        }
                    }
                }
                m_objControl.SelectedIndex = iDefaultIndex;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }
        #endregion

        #region Parameter_OnValueChanged
        /// <summary>
        /// On soft-reset, we always use last saved or startup value -- we apply this on startup and this is stored as "proposed value."
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objNewValue"></param>
        protected override void Parameter_OnValueChanged(IParameterReader<TimeSpan> objSender, TimeSpan objNewValue)
        {
            ;
        }
        #endregion

        #region Parameter_OnSupportedValuesChanged
        protected override void Parameter_OnSupportedValuesChanged(IParameterReaderDiscrete<TimeSpan> objSender, ReadOnlyCollection<TimeSpan> objNewValues)
        {
            // While disconnected, the items and the dictionary are left exactly as they were.
            if (!m_objClient.IsConnected)
            {
                return;
            }

            int iCurSelect = 0;
            int iPrevSelect = 0;

            try
            {
                // -1 means nothing was selected; any other index is reapplied after the rebuild.
                iPrevSelect = m_objControl.SelectedIndex;

                // This MUST BE applied BEFORE clearing any items because of the events of the combobox that are fired when an item is selected
                Object objPreviousProposedValue = objSender.ProposedValue;
                
                // The base hook is empty, so this call has no effect on the items.
                base.Parameter_OnSupportedValuesChanged(objSender, objNewValues);

                // Clearing the items resets the selection, which is why the previous index and
                // proposed value were read first.
                m_objControl.Items.Clear();

                // An empty list leaves the combo box empty and keeps the old dictionary.
                if (0 >= objNewValues.Count)
                {
                    return;
                }

                m_objTimeDictionary = GetAlternateRepresentationsTuningTimes(objNewValues);

                foreach (Object objDictionaryKey in m_objTimeDictionary.Keys)
                {
                    m_objControl.Items.Add(objDictionaryKey);
                    // Compares each stored span with the boxed proposed value; when several labels
                    // match, the last one found wins, and with no match the index stays 0.
                    if( m_objTimeDictionary[ objDictionaryKey ].CompareTo( objPreviousProposedValue ) == 0)
                    {
                        iCurSelect = m_objControl.Items.IndexOf(objDictionaryKey);
                    }
                }

                // The old index is kept even though the items were rebuilt, so the proposed-value
                // match is used only when nothing was selected before or the old index is past
                // the new items.
                if( -1 != iPrevSelect && iPrevSelect < m_objControl.Items.Count )
                {
                    m_objControl.SelectedIndex = iPrevSelect;
                }
                else
                {
                    m_objControl.SelectedIndex = iCurSelect;
                }
            }
            catch( Exception objException)
            {
                LoggerProxy.LogException(Resource.Error, objException);
            }
        }
        #endregion

        #region GetAlternateRepresentationsTuningTimes
        /// <summary>
        /// Builds one label per distinct span. The upper bound is the span rounded up to a step of
        /// 10 min (span under 30 min) or 60 min. The lower bound is a quarter of the span, kept as
        /// is under 10 min, otherwise reduced to the largest multiple of 10 min below it. Examples:
        /// 20 min gives 00:05 - 00:20; 45 min gives 00:10 - 01:00; 90 min gives 00:20 - 02:00.
        /// </summary>
        private IDictionary<Object, TimeSpan> GetAlternateRepresentationsTuningTimes(ReadOnlyCollection<TimeSpan> objOriginalValueCollection)
        {
            Dictionary<Object, TimeSpan> objTempDictionary = new Dictionary<object, TimeSpan>();
            int iThresholdInMinutes;
            TimeSpan objTimeIntervalUpperBoundary;
            TimeSpan objTimeIntervalLowerBoundary;
            TimeSpan objIntervalNewLowerBoundary;

            String strTuningTimeKeyValue;

            foreach (TimeSpan objTimeSpan in objOriginalValueCollection)
            {                
                if (objTimeSpan < TimeSpan.FromMinutes(30))
                {
                    iThresholdInMinutes = 10;
                }
                else
                {
                    iThresholdInMinutes = 60;
                }

                objTimeIntervalUpperBoundary = TimeSpan.FromMinutes(iThresholdInMinutes);

                // Steps the upper bound up until it reaches the span; a span that is already a
                // multiple, such as 20 min with a 10-min step, keeps its own value.
                while (objTimeIntervalUpperBoundary < objTimeSpan)
                {
                    objTimeIntervalUpperBoundary = objTimeIntervalUpperBoundary + TimeSpan.FromMinutes(iThresholdInMinutes);
                }

                // Integer tick division gives exactly a quarter of the span, e.g. 45 min gives
                // 11.25 min.
                objTimeIntervalLowerBoundary = TimeSpan.FromTicks(objTimeSpan.Ticks / 4);

                iThresholdInMinutes = 10;
                objIntervalNewLowerBoundary = TimeSpan.FromMinutes(0);

                // Prevents 0 minute tuning time
                if (objTimeIntervalLowerBoundary < TimeSpan.FromMinutes(iThresholdInMinutes))
                {
                    objIntervalNewLowerBoundary = objTimeIntervalLowerBoundary;
                }
                else
                {
                    // Stops once the next step would reach the quarter, so an exact multiple drops
                    // by one step: a quarter of 22.5 min gives 20, a quarter of exactly 20 gives
                    // 10.
                    while (objIntervalNewLowerBoundary + TimeSpan.FromMinutes(iThresholdInMinutes) < objTimeIntervalLowerBoundary)
                    {
                        objIntervalNewLowerBoundary = objIntervalNewLowerBoundary + TimeSpan.FromMinutes(iThresholdInMinutes);
                    }
                }

                LoggerProxy.LogDebugMessage("GetAlternateRepresentationsTuningTimes", "Dictionary contains " + objTimeSpan + "? " + objTempDictionary.ContainsValue(objTimeSpan));

                // A new item will not be added to the dictionary if one with the same value is already there
                if (!objTempDictionary.ContainsValue(objTimeSpan))
                {
                    strTuningTimeKeyValue = null;
                    // Steps back 10 min so that the first pass of the loop below restores the
                    // computed upper bound.
                    objTimeIntervalUpperBoundary = objTimeIntervalUpperBoundary.Subtract(TimeSpan.FromMinutes(10));

                    // Prevents duplicate keys from being added. 
                    // Increments the dictionary upper boundary value by 10 minutes 
                    // until the created upper boundary key value is unique for that dictionary
                    do
                    {
                        // Adds 10 min for each clash. Example: 90 min takes 00:20 - 02:00, then
                        // 100 min computes the same label and becomes 00:20 - 02:10.
                        objTimeIntervalUpperBoundary = objTimeIntervalUpperBoundary.Add(TimeSpan.FromMinutes(10));
                        // TotalHours cast to int gives whole hours and Minutes gives the 0-59
                        // rest, so 120 min becomes hours 2 and minutes 0.
                        strTuningTimeKeyValue = String.Format(Resource.TuningTimeRange, (int)objIntervalNewLowerBoundary.TotalHours, objIntervalNewLowerBoundary.Minutes, (int)objTimeIntervalUpperBoundary.TotalHours, objTimeIntervalUpperBoundary.Minutes);
                    }
                    while (objTempDictionary.ContainsKey(strTuningTimeKeyValue));

                    LoggerProxy.LogDebugMessage("GetAlternateRepresentationsTuningTimes", "Adding time frame " + strTuningTimeKeyValue);
                    

                    // The label is the key and the original span is the value, so the exact
                    // supported value survives the rounding done for display.
                    objTempDictionary.Add(strTuningTimeKeyValue, objTimeSpan);
                }
            }
            return objTempDictionary;
        }

        #endregion
    }
}
