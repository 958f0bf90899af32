/*
 * Runs a multi-page auto-tune wizard in which the user picks a tuning timeframe and a voltage
 * specification, reviews a summary, and then starts tuning. On load the window takes the tuning
 * manager from the "observableTuning" resource, uses its first script, and fills the timeframe
 * list. The pages are grids whose visibility the Next and Previous handlers switch. LoadStages and
 * RefreshVoltageLimits both read the shared current-timeframe and voltage-specification fields, so
 * each one recomputes whenever either selection changes. On begin, the wizard stores the current
 * profile, installs a restart shortcut, starts the manager and closes; any other close marks auto
 * tuning as disabled in the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Tuning;
using Microsoft.Win32;
using System.ComponentModel;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Preferences;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Interaction logic for AutoTuneWizardWindow.xaml
    /// </summary>
    public partial class AutoTuneWizardWindow : WindowBase
    {
        /// <summary>
        /// Set only by the begin button so the Closing handler can tell a close that starts tuning
        /// from a cancel or abort.
        /// </summary>
        private bool m_bIsBeginAutoTune;
        /// <summary>
        /// Set only by a successful LoadStages; it stays null until a timeframe and a voltage
        /// specification have both resolved.
        /// </summary>
        private string _CurrentTimeFrameID;
        /// <summary>
        /// An empty value blocks LoadStages. RefreshVoltageLimits clears it first and refills it
        /// only when the chosen radio button matches a specification.
        /// </summary>
        private string _CurrentVoltageSpecificationID;
        /// <summary>
        /// Holds the radio button text that is shown on the summary page. A failed match does not
        /// reset it.
        /// </summary>
        private string _CurrentVoltageSpecificaitonDescription;
        private IAutoTuneManager _TuningManager;
        private IAutoTuneScript _AutoTuneScript;

        /// <summary>
        /// Shortcut to the default preferences object; this window uses it only for the registry
        /// path that the Closing handler writes.
        /// </summary>
        internal static Settings Settings
        {
            get { return Intel.SELRITIA.Preferences.Settings.Default; }
        }
        public AutoTuneWizardWindow()
        {
            InitializeComponent();
            ShowInTaskbar = true;
            m_bIsBeginAutoTune = false;
        }

        #region Event Handlers
        /// <summary>
        /// Any close without the begin flag writes AutoTuning=Disabled, which covers the Close
        /// button, Alt+F4 and the load-error path. A close from the begin button only clears the
        /// flag, so the flag is good for one close.
        /// </summary>
        private void AutoTuneWizardWindow_Closing(object objSender, CancelEventArgs objEventArgs)
        {
            if (m_bIsBeginAutoTune)
            {
                m_bIsBeginAutoTune = false;
            }
            else
            {
                Registry.SetValue(Settings.FullPrefRegistryPath, "AutoTuning", "Disabled");
            }
        }

        /// <summary>
        /// The window loaded handler calls Close on the error path. That close goes through the
        /// Closing handler with the begin flag false, so auto tuning is written as disabled.
        /// </summary>
        private void AutoTuneWindow_Loaded(object objSender, RoutedEventArgs objEventArgs)
        {
            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.AutoTuneWindow_Loaded", "Auto tune wizard window loaded");


            if (!m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA.AutoTuningWizardWindow");
                m_bWindowLoadedLogged = true;
            }

            // The the XTU tuning interface as a resource.
            _TuningManager = this.TryFindResource("observableTuning") as IAutoTuneManager;

            // Without a manager or any script there is nothing to tune, so the user sees an error
            // and the window closes before any field is used.
            if (_TuningManager == null || _TuningManager.Scripts.Count <= 0)
            {
                LoggingManager.Post(AlertType.Issue, "AutoTuneWizardWindow.AutoTuneWindow_Loaded", "Issue with TuningManager or missing scripts.");
                var objWindow = new ErrorWindow("Auto Tune", "Error connecting to the Auto Tune interface");
                objWindow.ShowDialog();
                Close();
                return;
            }

            _AutoTuneScript = _TuningManager.Scripts[ConstIntegerValues.INT_ARRAY_INDEX_0];

            // Defaults the specification to the one whose ID matches the WithinSpec radio button's
            // name, compared case-insensitively. This runs only if no specification was chosen
            // yet, so a choice made before a reload survives.
            if (String.IsNullOrEmpty(_CurrentVoltageSpecificationID))
            {
                IVoltageSpecification objCurrentVoltageSpecification = _AutoTuneScript.VoltageSpecificationList.FirstOrDefault(i => string.Equals(i.ID, WithinSpec.Name, StringComparison.OrdinalIgnoreCase));
                if (null != objCurrentVoltageSpecification)
                {
                    _CurrentVoltageSpecificationID = objCurrentVoltageSpecification.ID;
                    _CurrentVoltageSpecificaitonDescription = WithinSpec.Content.ToString();
                }
            }


            // The running script ID is compared against each timeframe's ID so that a tune already
            // in progress keeps its timeframe selected.
            string strCurrentScriptID = _TuningManager.RunningScriptID;
            ddTimeframe.Items.Clear();
            _AutoTuneScript.TuningTimeList.ToList().ForEach(tuneTime =>
                {
                    var objComboBoxItem = new ComboBoxItem();
                    // Both bounds use whole TotalHours. For example, 1h30m to 26h05m shows as
                    // "01:30 - 26:05".
                    objComboBoxItem.Content = string.Format("{0:00}:{1:00} - {2:00}:{3:00}", (int)tuneTime.LowEstimate.TotalHours, tuneTime.LowEstimate.Minutes, (int)tuneTime.HighEstimate.TotalHours, tuneTime.HighEstimate.Minutes);
                    objComboBoxItem.Tag = tuneTime;
                    ddTimeframe.Items.Add(objComboBoxItem);
                    if (!string.IsNullOrEmpty(strCurrentScriptID) && string.Equals(strCurrentScriptID, tuneTime.ID, StringComparison.OrdinalIgnoreCase))
                    {
                        ddTimeframe.SelectedItem = objComboBoxItem;
                    }
                });

            // With nothing running, the first timeframe is selected. A running ID that matches no
            // timeframe leaves the list without a selection.
            if (string.IsNullOrEmpty(strCurrentScriptID))
            {
                ddTimeframe.SelectedIndex = ConstIntegerValues.INT_ARRAY_INDEX_0;
            }
        }

        private void AutoTuneWizardWindow_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            // While Alt is held, WPF reports the key as Key.System and puts the real key in
            // SystemKey. That is why Alt+F4 is detected through SystemKey, and it removes the
            // restart shortcut the same way the Close button does.
            if (objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.AutoTuneWizard_KeyDown", "Removing auto tuning restarting shortcut");
                TaskSchedulerHelper.RemoveAutoTuneShortcut();
            }
        }

        /// <summary>
        /// DragMove throws InvalidOperationException when the primary button is not pressed; the
        /// exception is logged at debug level and otherwise ignored.
        /// </summary>
        private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                DragMove();
            }
            catch (InvalidOperationException objException)
            {
                LoggingManager.Post(AlertType.ScheduledDebug, "None primary mouse button pressed", objException);
            }
        }

        private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.CancelButton_Click", "Removing auto tuning restarting shortcut");
            TaskSchedulerHelper.RemoveAutoTuneShortcut();
            Close();
        }

        /// <summary>
        /// Each step runs in order. The flag goes first so that the final Close does not write the
        /// disabled setting. The alert dialog is modal and blocks until dismissed. Then the
        /// shortcut is installed and the pre-tune profile is saved before Start can change any
        /// values.
        /// </summary>
        private void btnBeginTuning_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            m_bIsBeginAutoTune = true;
            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.btnBeginTuning_Click", "Begin auto tuning button clicked");
            FeatureUsageLog.LogFeatureUsage("SELRITIA.AutoTuningWizardWindow.BeginAutoTuning");

            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.btnBeginTuning_Click", "Showing auto tune alert dialog");

            var objAutoTuneStopWindow = new AutoTuneAlertWindow();
            objAutoTuneStopWindow.ShowDialog();

            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.btnBeginTuning_Click", "Setting registry values");
            TaskSchedulerHelper.InstallAutoTuneShortcut();

            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.btnBeginTuning_Click", "Starting XTU service auto tuning by calling _TuningManager.Start()");

            System.Xml.Linq.XDocument objXDocument = _TuningManager.GetCurrentProfileXmlDoc();
            // Only the first "values" element of the current profile XML is stored as the pre-tune
            // stage. With no such element a debug message is logged and tuning still starts.
            var objXElementValues = objXDocument.Descendants("values");

            if (null != objXElementValues)
            {
                List<System.Xml.Linq.XElement> objSecondLevelXElements = objXElementValues.ToList();
                String strPreTuneProfileXML = String.Empty;
                if (null != objSecondLevelXElements && objSecondLevelXElements.Count > ConstIntegerValues.INT_ARRAY_INDEX_0)
                {
                    strPreTuneProfileXML = objSecondLevelXElements[ConstIntegerValues.INT_ARRAY_INDEX_0].ToString();
                    AutoTuningHelper.WritePreAutoTuneStage(strPreTuneProfileXML);
                    LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.btnBeginTuning_Click", "Stored current profile in XML.");
                }
                else
                {
                    LoggingManager.Post(AlertType.ScheduledDebug, "AutoTuneWizardWindow.btnBeginTuning_Click", "Error while getting current prfile from XTU");
                }
            }

            // The timeframe ID comes from the last successful LoadStages and the specification ID
            // from the load default or the radio buttons.
            _TuningManager.Start(_AutoTuneScript.ID, _CurrentTimeFrameID, _CurrentVoltageSpecificationID, null);
            LoggingManager.Post(AlertType.Info, "AutoTuneWizardWindow.btnBeginTuning_Click", "Closing the auto tune wizard, the auto tune monitor should be open");
            Close();
        }

        /// <summary>
        /// Going back from the voltage page to the settings page reloads the stage lists first.
        /// </summary>
        private void btnTunePrevious_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            LoadStages();
            TuneSettingsGrid.Visibility = Visibility.Visible;
            VoltageLimitsGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Moves from the voltage page to the summary page and fills the summary from the current
        /// choices.
        /// </summary>
        private void btnBeginNext_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            btnBeginTuning.Visibility = Visibility.Visible;
            VoltageLimitsGrid.Visibility = Visibility.Hidden;
            BeginTuningGrid.Visibility = Visibility.Visible;
            LoadStages();
            var strAutoTuneSettingList = new List<string>();

            // The bool casts expect each checkbox to be checked or unchecked, not indeterminate.
            if ((bool)CPUCheckbox.IsChecked)
            {
                strAutoTuneSettingList.Add(CPUCheckbox.Content.ToString());
            }
            if ((bool)MemoryCheckbox.IsChecked)
            {
                strAutoTuneSettingList.Add(MemoryCheckbox.Content.ToString());
            }
            if ((bool)BusCheckbox.IsChecked)
            {
                strAutoTuneSettingList.Add(BusCheckbox.Content.ToString());
            }

            // The names of the checked options are joined, for example "CPU, Memory" when the
            // first two are checked.
            OptimizeLabel.Text = String.Join(StringValues.SEPERATOR_COMMA_SPACE, strAutoTuneSettingList.ToArray());
            LimitsLabel.Text = _CurrentVoltageSpecificaitonDescription;
            // SelectionBoxItem is the displayed content of the selected item, which here is the
            // formatted range string such as "01:30 - 26:05".
            if ( ddTimeframe.SelectionBoxItem != null)
            {
                DurationLabel.Text = ddTimeframe.SelectionBoxItem.ToString();
            }
            else
            {
                DurationLabel.Text = StringValues.EMPTY_STRING;
            }
            
        }

        /// <summary>
        /// Moves from the summary page back to the voltage page and hides the begin button so that
        /// tuning can start only from the summary page.
        /// </summary>
        private void btnVoltagePrevious_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            btnBeginTuning.Visibility = Visibility.Hidden;
            VoltageLimitsGrid.Visibility = Visibility.Visible;
            BeginTuningGrid.Visibility = Visibility.Hidden;
        }

        private void btnVoltageNext_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            TuneSettingsGrid.Visibility = Visibility.Hidden;
            VoltageLimitsGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Any change of timeframe rebuilds the stage lists for the new selection.
        /// </summary>
        private void ddTimeframe_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadStages();
        }

        /// <summary>
        /// Each voltage radio button passes itself, and its Name must equal a specification ID for
        /// the choice to take effect.
        /// </summary>
        private void rbManufacturelimits_Checked(object sender, RoutedEventArgs e)
        {
            RefreshVoltageLimits(WithinSpec);
        }

        private void rbBeyondLimits_Checked(object sender, RoutedEventArgs e)
        {
            RefreshVoltageLimits(SlightlyOverSpec);
        }

        private void rbExtremeLimits_Checked(object sender, RoutedEventArgs e)
        {
            RefreshVoltageLimits(AggressivelyOverSpec);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fills both stage list boxes with the same list from the manager for the selected
        /// timeframe and the current specification. It does nothing if no timeframe is selected, no
        /// specification is set, or no script was loaded, and in that case the current timeframe ID
        /// keeps its old value.
        /// </summary>
        private void LoadStages()
        {
            ComboBoxItem objComboBoxItem = ddTimeframe.SelectedItem as ComboBoxItem;
            ITuningTime objTuningTime = null;
            if (null != objComboBoxItem)
            {
                objTuningTime = objComboBoxItem.Tag as ITuningTime;
            }
            if (null != objTuningTime && !string.IsNullOrEmpty(_CurrentVoltageSpecificationID) && null != _AutoTuneScript)
            {
                var objStageList = _TuningManager.GetStageList(_AutoTuneScript.ID, objTuningTime.ID, _CurrentVoltageSpecificationID, null);
                lbTimeframe.ItemsSource = objStageList;
                lbTimeframe_Copy.ItemsSource = objStageList;
                _CurrentTimeFrameID = objTuningTime.ID;
            }
        }

        /// <summary>
        /// Resolves the radio button to a specification ID and refreshes the voltage percentages
        /// only when a match is found. It does not reload the stage lists.
        /// </summary>
        private void RefreshVoltageLimits(RadioButton radioButtonVoltageSpecification)
        {
            if (null != _AutoTuneScript)
            {
                _CurrentVoltageSpecificationID = string.Empty;
                IVoltageSpecification objCurrentVoltageSpecification = _AutoTuneScript.VoltageSpecificationList.FirstOrDefault(i => string.Equals(i.ID, radioButtonVoltageSpecification.Name, StringComparison.OrdinalIgnoreCase));
                if (null != objCurrentVoltageSpecification)
                {
                    _CurrentVoltageSpecificationID = objCurrentVoltageSpecification.ID;
                    _CurrentVoltageSpecificaitonDescription = radioButtonVoltageSpecification.Content.ToString();
                    RefreshVoltageLimits();
                }
            }
        }

        /// <summary>
        /// Shows, for CPU core, memory and uncore voltage, how far the specification's limit lies
        /// from the current value. Limits come from the auto-tune manager and current values from
        /// the same resource cast to TuningManager. Nothing is updated if either lookup fails.
        /// </summary>
        private void RefreshVoltageLimits()
        {
            ComboBoxItem objComboBoxItem = ddTimeframe.SelectedItem as ComboBoxItem;
            ITuningTime objTuningTime = null;
            if (null != objComboBoxItem)
            {
                objTuningTime = objComboBoxItem.Tag as ITuningTime;
            }
            ITuningManager objTuningManager = this.TryFindResource("observableTuning") as TuningManager;
            if (null != objTuningTime && null != objTuningManager)
            {
                var objVoltageLimits = _TuningManager.GetVoltageLimits(_AutoTuneScript.ID, objTuningTime.ID, _CurrentVoltageSpecificationID, null);
                // A name missing on either side falls back to the constant, and the percentage
                // then reports no change for that voltage.
                decimal decOldVoltage = objTuningManager.HasValue("CPUCoreVoltage") ? objTuningManager.GetValue("CPUCoreVoltage").Value : ConstIntegerValues.INT_ARRAY_INDEX_0;
                decimal decNewVoltage = objVoltageLimits.ContainsKey("CPUCoreVoltage") ? objVoltageLimits["CPUCoreVoltage"] : ConstIntegerValues.INT_ARRAY_INDEX_0;
                CPUCoreVoltage.Content = string.Format("{0:F2} %", CalculateVoltagePercentage(decOldVoltage, decNewVoltage));

                decOldVoltage = objTuningManager.HasValue("MemoryVoltage") ? objTuningManager.GetValue("MemoryVoltage").Value : ConstIntegerValues.INT_ARRAY_INDEX_0;
                decNewVoltage = objVoltageLimits.ContainsKey("MemoryVoltage") ? objVoltageLimits["MemoryVoltage"] : ConstIntegerValues.INT_ARRAY_INDEX_0;
                MemoryVoltage.Content = string.Format("{0:F2} %", CalculateVoltagePercentage(decOldVoltage, decNewVoltage));

                decOldVoltage = objTuningManager.HasValue("UncoreVoltage") ? objTuningManager.GetValue("UncoreVoltage").Value : ConstIntegerValues.INT_ARRAY_INDEX_0;
                decNewVoltage = objVoltageLimits.ContainsKey("UncoreVoltage") ? objVoltageLimits["UncoreVoltage"] : ConstIntegerValues.INT_ARRAY_INDEX_0;
                UncoreVoltage.Content = string.Format("{0:F2} %", CalculateVoltagePercentage(decOldVoltage, decNewVoltage));
            }
        }

        /// <summary>
        /// Returns the relative change of newValue against oldValue: the ratio times
        /// INT_PERCENTAGE_100, minus that same constant. With the constant at 100, an old value of
        /// 1.20 and a new value of 1.32 give 110 - 100 = 10.00 %. It returns 0 unless both inputs
        /// exceed the comparison constant, which also prevents division by zero.
        /// </summary>
        private double CalculateVoltagePercentage(decimal oldValue, decimal newValue)
        {
            double doubleValuePercentage = 0;
            if (oldValue > ConstIntegerValues.INT_ARRAY_INDEX_0 && newValue > ConstIntegerValues.INT_ARRAY_INDEX_0)
            {
                doubleValuePercentage = Convert.ToDouble(newValue) / Convert.ToDouble(oldValue) * ConstIntegerValues.INT_PERCENTAGE_100;
                doubleValuePercentage = doubleValuePercentage - ConstIntegerValues.INT_PERCENTAGE_100;
            }
            return doubleValuePercentage;
        }
        #endregion
    }
}
