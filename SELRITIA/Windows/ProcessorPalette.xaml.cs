/*
 * Backs the processor tuning palette. When the window loads, it takes the processor parameter set
 * from the tuning client and binds each setting's combo box or check box to its parameter. It
 * removes from the layout any control whose parameter is null. Each Connect method marks its
 * control with whether the service says the parameter needs a restart, and enables it only when
 * binding succeeds and, for lists, more than one value is offered. Every selection or check
 * handler latches the shared m_bRebootRequired flag and recomputes m_bChangesMade by comparing all
 * controls against their parameters. Loaded must run first, because it sets
 * m_objManualTuneInputProcessor, which apply, reset and change tracking all read.
 */
using System;

using System.Windows;

using System.Windows.Controls;






using Intel.PerfTune.Client;

using Intel.PerfTune.Public;

using Intel.GenericParameters.Input;

using Intel.GenericParameters.ReadOnly;

using Intel.SELRITIA.Logging;



namespace Intel.SELRITIA.Windows {
    /// <summary>

    /// Interaction logic for ProcessorPalette.xaml

    /// </summary>



    public partial class ProcessorPalette : Palette, IDisposable {



        /// <summary>
        /// Processor parameter set taken from the client in Loaded; it stays null until then, which
        /// is why ResetPaletteValues and UpdateChangesFlag return early on null. A null property on
        /// it leads the matching Connect method to drop that setting's control from the layout.
        /// </summary>
        private IManualTuneInputProcessor m_objManualTuneInputProcessor;

        /// <summary>
        /// True once Loaded finds a processor parameter set on ManualTune. It is false from
        /// construction until then and is assigned only in the constructor and in Loaded.
        /// </summary>
        private bool m_bManualProcessor;



        #region ConnectUI



        /// <summary>

        /// Attempt to connect the to IManualTuneInputProcessor.TurboMode

        /// </summary>

        /// <returns> true if successfull; false if not </returns>

        private bool ConnectTurboModeEnabled() {

            // Returns true when the parameter exists and the bind call finished without an
            // exception. The bind result itself only drives IsEnabled, so a true return can still
            // leave the box disabled. Loaded ignores the return value.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboModeEnabled", "Attempting to connect " + Resource.TurboModeEnabledName + " to the XTU service.");

            try {

                // With a null TurboModeEnable, the check box is pulled out of TurboCheckModeGrid,
                // but the field still references it, so reset, change tracking and the reboot
                // panel keep reading it. The visibility refresh below is skipped, so the turbo
                // grids keep the visibility they have in the layout.
                if (null == m_objManualTuneInputProcessor.TurboModeEnable) {

                    // Remove the control

                    TurboCheckModeGrid.Children.Remove(TurboModeCheckBox);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboModeEnabled", "Failed to connect " + Resource.TurboModeEnabledName + " to the XTU service.");

                    return false;

                }

                // The reboot mark comes from the service for this parameter and does not depend on
                // whether anything changed; ShowRebootPanel reads these marks once all Connect
                // calls are done.
                TurboModeCheckBox.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboModeEnable);

                bEnabled = m_objManualTune.ConnectTurboModeEnabled(m_objManualTuneInputProcessor.TurboModeEnable, TurboModeCheckBox.CheckBox, m_bAutoApply);

                TurboModeCheckBox.CheckBox.IsEnabled = bEnabled;



                // Shows or collapses the turbo grids from the check state just bound. With turbo
                // off, the current, power, ratio and switch controls start hidden even though they
                // are connected after this call.
                RefeshTurboModeVisibility();

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboModeEnabled", "Successfully connected " + Resource.TurboModeEnabledName + " to the XTU service.");

                return true;

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                return false;

            }

        }



        private void ConnectTurboCurrentMax() {

            // Pattern for the turbo list bindings: drop the control when the parameter is null,
            // treat zero or one supported value as read-only, set the restart mark, bind, then
            // enable. Errors are logged and swallowed, so one failing setting does not stop Loaded
            // from connecting the rest.
            bool bEnabled = false;

            bool readOnly = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboMaxCurrent", "Attempting to connect " + Resource.TurboModeCurrentMaxName + " to the XTU service.");

            try {



                if (null == m_objManualTuneInputProcessor.TurboCurrentMax) {

                    TurboModeGrid.Children.Remove(TurboCurrentMaxCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboMaxCurrent", "Failed to connect " + Resource.TurboModeCurrentMaxName + " to the XTU service.");

                    return;

                }



                // The test 1 >= Count makes a parameter offering a single value, or none,
                // read-only, because there is nothing to choose. For example, Count 1 sets
                // readOnly to true and Count 2 leaves it false. The control is still bound and
                // shows its value; it is only locked.
                if (1 >= m_objManualTuneInputProcessor.TurboCurrentMax.SupportedValues.Count) {

                    readOnly = true;

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboMaxCurrent", Resource.TurboModeCurrentMaxName + " contains <= 1 supported values - setting to read-only (disabled) in UI.");

                }



                TurboCurrentMaxCombo.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboCurrentMax);

                bEnabled = m_objManualTune.ConnectTurboCurrentMax(m_objManualTuneInputProcessor.TurboCurrentMax, TurboCurrentMaxCombo.ComboBox, m_bAutoApply);

                // Both conditions must hold. If the bind returns true and Count is 3, the list is
                // enabled. If the bind returns true and Count is 1, it is disabled. If the bind
                // returns false, it is disabled whatever the count.
                TurboCurrentMaxCombo.ComboBox.IsEnabled = bEnabled && !readOnly;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboMaxCurrent", "Successfully connected " + Resource.TurboModeCurrentMaxName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectOneCoreMaxTurboRatio() {

            // Same steps as ConnectTurboCurrentMax, for the one-core turbo ratio. The read-only
            // case is applied by a second assignment after binding rather than a combined
            // expression, with the same outcome, and no debug line is logged for it.
            bool bEnabled = false;

            bool readOnly = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectOneCoreMaxTurboRatio", "Attempting to connect " + Resource.TurboModeOneCoreRatioName + " to the XTU service.");

            try {



                if (null == m_objManualTuneInputProcessor.OneCoreMaxTurboRatio) {

                    TurboModeGrid.Children.Remove(TurboOneCoreMaxCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectOneCoreMaxTurboRatio", "Failed to connect " + Resource.TurboModeOneCoreRatioName + " to the XTU service.");

                    return;

                }



                // Zero or one ratio value offered: the combo box is locked after binding below.
                if (1 >= m_objManualTuneInputProcessor.OneCoreMaxTurboRatio.SupportedValues.Count) {

                    readOnly = true;

                }



                TurboOneCoreMaxCombo.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.OneCoreMaxTurboRatio);

                bEnabled = m_objManualTune.ConnectOneCoreMaxTurboRatio(m_objManualTuneInputProcessor.OneCoreMaxTurboRatio, TurboOneCoreMaxCombo.ComboBox, m_bAutoApply);

                TurboOneCoreMaxCombo.ComboBox.IsEnabled = bEnabled;

                // Overrides the bind result, so readOnly wins and a single-value ratio is never
                // editable even when binding succeeded.
                if (readOnly)

                    TurboOneCoreMaxCombo.ComboBox.IsEnabled = false;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectOneCoreMaxTurboRatio", "Successfully connected " + Resource.TurboModeOneCoreRatioName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectTwoCoreMaxTurboRatio() {

            // Same steps as the one-core method, applied to TwoCoreMaxTurboRatio and
            // TurboTwoCoreMaxCombo.
            bool bEnabled = false;

            bool readOnly = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTwoCoreMaxTurboRatio", "Attempting to connect " + Resource.TurboModeTwoCoreRatioName + " to the XTU service.");

            try {



                if (null == m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio) {

                    TurboModeGrid.Children.Remove(TurboTwoCoreMaxCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTwoCoreMaxTurboRatio", "Failed to connect " + Resource.TurboModeTwoCoreRatioName + " to the XTU service.");

                    return;

                }



                // A count of 0 or 1 marks the two-core ratio read-only.
                if (1 >= m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio.SupportedValues.Count) {

                    readOnly = true;

                }



                TurboTwoCoreMaxCombo.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio);

                bEnabled = m_objManualTune.ConnectTwoCoreMaxTurboRatio(m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio, TurboTwoCoreMaxCombo.ComboBox, m_bAutoApply);

                TurboTwoCoreMaxCombo.ComboBox.IsEnabled = bEnabled;

                // Applied after the bind result, so a locked ratio stays disabled even if binding
                // succeeded.
                if (readOnly)

                    TurboTwoCoreMaxCombo.ComboBox.IsEnabled = false;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTwoCoreMaxTurboRatio", "Successfully connected " + Resource.TurboModeTwoCoreRatioName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectThreeCoreMaxTurboRatio() {

            // Same steps as the one-core method, applied to ThreeCoreMaxTurboRatio and
            // TurboThreeCoreMaxCombo.
            bool bEnabled = false;

            bool readOnly = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectThreeCoreMaxTurboRatio", "Attempting to connect " + Resource.TurboModeThreeCoreRatioName + " to the XTU service.");

            try {



                if (null == m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio) {

                    TurboModeGrid.Children.Remove(TurboThreeCoreMaxCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectThreeCoreMaxTurboRatio", "Failed to connect " + Resource.TurboModeThreeCoreRatioName + " to the XTU service.");

                    return;

                }



                if (1 >= m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio.SupportedValues.Count) {

                    readOnly = true;

                }



                TurboThreeCoreMaxCombo.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio);

                bEnabled = m_objManualTune.ConnectThreeCoreMaxTurboRatio(m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio, TurboThreeCoreMaxCombo.ComboBox, m_bAutoApply);

                TurboThreeCoreMaxCombo.ComboBox.IsEnabled = bEnabled;

                // As with the other ratios, readOnly overrides a successful bind.
                if (readOnly)

                    TurboThreeCoreMaxCombo.ComboBox.IsEnabled = false;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectThreeCoreMaxTurboRatio", "Successfully connected " + Resource.TurboModeThreeCoreRatioName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectFourCoreMaxTurboRatio() {

            // Same steps as the one-core method, applied to FourCoreMaxTurboRatio and
            // TurboFourCoreMaxCombo.
            bool bEnabled = false;

            bool readOnly = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectFourCoreMaxTurboRatio", "Attempting to connect " + Resource.TurboModeFourCoreRatioName + " to the XTU service.");

            try {



                if (null == m_objManualTuneInputProcessor.FourCoreMaxTurboRatio) {

                    TurboModeGrid.Children.Remove(TurboFourCoreMaxCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectFourCoreMaxTurboRatio", "Failed to connect " + Resource.TurboModeFourCoreRatioName + " to the XTU service.");

                    return;

                }



                if (1 >= m_objManualTuneInputProcessor.FourCoreMaxTurboRatio.SupportedValues.Count) {

                    readOnly = true;

                }



                TurboFourCoreMaxCombo.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.FourCoreMaxTurboRatio);

                bEnabled = m_objManualTune.ConnectFourCoreMaxTurboRatio(m_objManualTuneInputProcessor.FourCoreMaxTurboRatio, TurboFourCoreMaxCombo.ComboBox, m_bAutoApply);

                TurboFourCoreMaxCombo.ComboBox.IsEnabled = bEnabled;

                // As with the other ratios, readOnly overrides a successful bind.
                if (readOnly)

                    TurboFourCoreMaxCombo.ComboBox.IsEnabled = false;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectFourCoreMaxTurboRatio", "Successfully connected " + Resource.TurboModeFourCoreRatioName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectPllSwitch() {

            // Binds a check box with no read-only test. When present, the box sits in
            // TurboModeGrid, so it is shown and hidden along with the turbo limits.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectPllSwitch", "Attempting to connect " + Resource.TurboPllSwitchName + " to the XTU service.");

            try {

                // A null PllSwitch removes the box from TurboModeGrid only; the field is still
                // read by reset and change tracking.
                if (null == m_objManualTuneInputProcessor.PllSwitch) {

                    TurboModeGrid.Children.Remove(TurboPllSwitchCheck);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectPllSwitch", "Failed to connect " + Resource.TurboPllSwitchName + " to the XTU service.");

                    return;

                }

                TurboPllSwitchCheck.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.PllSwitch);

                bEnabled = m_objManualTune.ConnectPllSwitch(m_objManualTuneInputProcessor.PllSwitch, TurboPllSwitchCheck.CheckBox, m_bAutoApply);

                TurboPllSwitchCheck.CheckBox.IsEnabled = bEnabled;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectPllSwitch", "Successfully connected " + Resource.TurboPllSwitchName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectTurboCurrentLimiter() {

            // Binds the override check box. It sits in its own TurboCurrentOverrideGrid, which
            // RefeshTurboModeVisibility shows and hides together with TurboModeGrid.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboCurrentLimiter", "Attempting to connect " + Resource.TurboCurrentOverrideName + " to the XTU service.");

            try {

                if (null == m_objManualTuneInputProcessor.TurboCurrentLimiter) {

                    TurboCurrentOverrideGrid.Children.Remove(TurboCurrentOverrideCheck);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboCurrentLimiter", "Failed to connect " + Resource.TurboCurrentOverrideName + " to the XTU service.");

                    return;

                }

                TurboCurrentOverrideCheck.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboCurrentLimiter);

                bEnabled = m_objManualTune.ConnectTurboCurrentLimiter(m_objManualTuneInputProcessor.TurboCurrentLimiter, TurboCurrentOverrideCheck.CheckBox, m_bAutoApply);

                TurboCurrentOverrideCheck.CheckBox.IsEnabled = bEnabled;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboCurrentLimiter", "Successfully connected " + Resource.TurboCurrentOverrideName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        private void ConnectTurboPowerMax() {

            // Same steps as ConnectTurboCurrentMax, applied to TurboPowerMax and
            // TurboPowerMaxCombo, including the debug line for the read-only case.
            bool bEnabled = false;

            bool readOnly = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboPowerMax", "Attempting to connect " + Resource.TurboModePowerMaxName + " to the XTU service.");

            try {



                if (null == m_objManualTuneInputProcessor.TurboPowerMax) {

                    TurboModeGrid.Children.Remove(TurboPowerMaxCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboPowerMax", "Failed to connect " + Resource.TurboModePowerMaxName + " to the XTU service.");

                    return;

                }



                if (1 >= m_objManualTuneInputProcessor.TurboPowerMax.SupportedValues.Count) {

                    readOnly = true;

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboPowerMax", Resource.TurboModePowerMaxName + " contains <= 1 supported values - setting to read-only (disabled) in UI.");

                }



                TurboPowerMaxCombo.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboPowerMax);

                bEnabled = m_objManualTune.ConnectTurboPowerMax(m_objManualTuneInputProcessor.TurboPowerMax, TurboPowerMaxCombo.ComboBox, m_bAutoApply);

                // Enabled only when the bind succeeds and more than one power value is offered.
                TurboPowerMaxCombo.ComboBox.IsEnabled = bEnabled && !readOnly;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectTurboPowerMax", "Successfully connected " + Resource.TurboModePowerMaxName + " to the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        #endregion



        #region Event Handling



        /// <summary>

        /// Event handler for checking the state of the reboot checkbox for turbo mode

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboModeCheckBox_CheckChanged(object sender, RoutedEventArgs e) {

            // Pattern shared by every change handler: ask whether the parameter needs a restart,
            // latch m_bRebootRequired, refresh the control's mark, then recompute the dirty flag
            // over all controls. Handlers only ever set the latch to true; Loaded is the one place
            // that clears it.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboModeEnable);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboModeCheckBox.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

            // Only this handler also refreshes visibility. Unchecking turbo collapses the limit
            // controls, but their values are still compared in UpdateChangesFlag and still reset,
            // so edits made before hiding them still count as changes.
            RefeshTurboModeVisibility();

        }



        /// <summary>

        /// Event handler for checking the state of the reboot checkbox for turbo current override

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboCurrentOverrideCheck_CheckChanged(object sender, RoutedEventArgs e) {

            // Same latch-and-recompute steps for the turbo current override, with no visibility
            // change.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboCurrentLimiter);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboCurrentOverrideCheck.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for turbo options 1 core

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboOneCoreMaxCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // Same steps for the one-core ratio combo; a selection change recomputes the flag over
            // every control, not just this one.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.OneCoreMaxTurboRatio);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboOneCoreMaxCombo.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for turbo options 2 cores

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboTwoCoreMaxCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // Same steps for the two-core ratio combo.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboTwoCoreMaxCombo.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for turbo options 3 cores

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboThreeCoreMaxCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // Same steps for the three-core ratio combo.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboThreeCoreMaxCombo.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for turbo options 4 cores

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboFourCoreMaxCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // Same steps for the four-core ratio combo.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.FourCoreMaxTurboRatio);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboFourCoreMaxCombo.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Event handler for the TurboPllSwitch check box

        /// </summary>

        private void TurboPllSwitchCheck_CheckChanged(object sender, RoutedEventArgs e) {

            // The initial false is overwritten straight away. The helper already returns false for
            // a null PllSwitch, so an absent switch never sets the latch.
            bool rebootRequired = false;

            rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.PllSwitch);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboPllSwitchCheck.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for turbo power max settings

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboPowerMaxCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // Same steps for the turbo power limit combo.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboPowerMax);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboPowerMaxCombo.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }

        /// <summary>

        /// Handle selection changes of the comboboxes - for turbo current max settings

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void TurboCurrentMaxCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // Same steps for the turbo current limit combo.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.TurboCurrentMax);

            if (rebootRequired)

                m_bRebootRequired = true;



            TurboCurrentMaxCombo.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        #endregion



        /// <summary>

        /// Checks whether changing the given parameter requires a reboot.

        /// </summary>

        /// <typeparam name="T">Can be anything that can be sorted and is a value type.</typeparam>

        /// <param name="pd">The parameter to check.</param>

        /// <returns>true if the parameter exists and requires a reboot; false if not</returns>

        private bool RequiresReboot<T>(IParameterInputDiscrete<T> pd) where T : IComparable {

            // The && short-circuits: with pd null, the service call is never made and the result
            // is false, so a setting absent from the hardware reads as needing no restart.
            // Otherwise the answer comes straight from ManualTune on the client's PerfTune.
            return null != pd && m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(pd);

        }



        /// <summary>

        /// Sets the visiblity of the TurboCurrentOverrideGrid and TurboModeGrid based on TurboModeCheckBox

        /// </summary>

        private void RefeshTurboModeVisibility() {

            // The null guard lets the refresh run whenever it is called. IsChecked must hold a
            // value here, because reading Value on a null nullable bool throws
            // InvalidOperationException.
            if (null != TurboModeCheckBox && null != TurboModeCheckBox.CheckBox) {

                // Checked shows both grids; the early return keeps the collapse below from
                // running.
                if (TurboModeCheckBox.CheckBox.IsChecked.Value) {

                    TurboCurrentOverrideGrid.Visibility = Visibility.Visible;

                    TurboModeGrid.Visibility = Visibility.Visible;

                    return;

                }

                // Unchecked collapses both the override grid and the limits grid, so they always
                // share one visibility.
                TurboCurrentOverrideGrid.Visibility = Visibility.Collapsed;

                TurboModeGrid.Visibility = Visibility.Collapsed;

            }

        }



        #region Cleanup



        /// <summary>
        /// Passes the fixed palette name and page strings to the base along with the window
        /// position. No service access happens here; all binding waits for the Loaded handler.
        /// </summary>
        public ProcessorPalette(PerfTuneClient objClient, double dX, double dY)

            : base(objClient, "ProcessorPalette", "Processor.htm", dX, dY) {

            InitializeComponent();

            // Stays false until Loaded confirms a processor parameter set.
            m_bManualProcessor = false;

        }



        /// <summary>

        /// Function to handle Apply button click operation

        /// </summary>

        public void ApplyProcessorValues() {

            //Check if value has changed before performing Apply

            if (!m_bChangesMade) {

                // No-op when no control differs from its parameter, so Apply with no edits neither
                // logs usage nor calls the service.
                return;

            }

            // The usage key is built from m_strPaletteName plus a fixed suffix, so each palette
            // logs its apply separately.
            LogFeatureUsage("SELRITIA." + m_strPaletteName + ".ApplyValues");

            try {

                // All processor values go to the service in one call. An exception is logged and
                // not rethrown, so the caller gets no signal and m_bChangesMade keeps its earlier
                // value, because the recompute below is skipped.
                m_objManualTune.ApplyProcessorValues();

                // Runs only after the service call returned without throwing, so it records the
                // selections as they stood when the apply succeeded.
                LogInformativeMessage();

                // The flag is recomputed rather than forced to false. It compares every control
                // with its parameter, so it reads clean only if the parameters now match the
                // controls.
                UpdateChangesFlag();//Flag should be set to false after successful apply operation

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        public void Dispose() {

            // Standard dispose pattern; the disconnect from the manual tune binding runs through
            // Dispose(true).
            Dispose(true);

            GC.SuppressFinalize(this);

        }



        #endregion



        #region Event Handlers



        #region Load



        /// <summary>

        /// Function to handle processor palette load and bind the controls

        /// </summary>

        /// <param name="objSender">Object sending the event</param>

        /// <param name="objEventArgs">Event related parameters</param>

        private void ProcessorPalette_Loaded(object objSender, RoutedEventArgs objEventArgs) {

            // WPF can raise Loaded more than once for one window, for example when it is re-added
            // to the tree; the flag limits the usage entry to the first time.
            if (!m_bWindowLoadedLogged) {

                FeatureUsageLog.LogFeatureUsage("SELRITIA." + m_strPaletteName);

                m_bWindowLoadedLogged = true;

            }

            // Client, PerfTune and ManualTune are tested in chain order, so each dereference is
            // guarded by the test before it.
            if (null == m_objPerfTuneClient

                || null == m_objPerfTuneClient.PerfTune

                || null == m_objPerfTuneClient.PerfTune.ManualTune) {

                // ShowDialog blocks until the user dismisses the error, and only then is the
                // window asked to close.
                ErrorWindow objError = new ErrorWindow(Resource.Manual_Tune_Processor, Resource.ErrorManualProcConnection);

                objError.ShowDialog();

                this.Close();

                return;

            }



            LoggerProxy.LogDebugMessage("ProcessorPalette.ProcessorPalette_Loaded", "Attempting to connect the processor palette UI components to the CPU parameters in the XTU service.");



            // Keeps the client's PerfTune object in m_objPerfTuneInput.
            m_objPerfTuneInput = m_objPerfTuneClient.PerfTune;



            // Presence of a processor parameter set decides whether the palette can do anything; a
            // null Processor leads to the same error window as a missing client.
            m_bManualProcessor = null != m_objPerfTuneClient.PerfTune.ManualTune.Processor;

            if (!m_bManualProcessor) {

                ErrorWindow objError = new ErrorWindow(Resource.Manual_Tune_Processor, Resource.ErrorManualProcConnection);

                objError.ShowDialog();

                this.Close();

                return;

            }



            try {

                // Set before any Connect call, because every Connect method reads its parameters
                // from this field.
                m_objManualTuneInputProcessor = m_objPerfTuneClient.PerfTune.ManualTune.Processor;



                // Each Connect method catches its own errors, so a failure in one still lets the
                // later ones run. Within the turbo group, turbo mode is connected first, so the
                // grids' visibility is settled before their controls are bound.
                ConnectCPUMultiplier();

                ConnectHostClockFrequency();

                ConnectCPUVoltage();

                ConnectFSBVoltage();

                ConnectMCHVoltage();

                ConnectEistSwitch();

                ConnectTurboModeEnabled();

                ConnectPllSwitch();

                ConnectTurboCurrentLimiter();

                ConnectTurboCurrentMax();

                ConnectTurboPowerMax();

                ConnectOneCoreMaxTurboRatio();

                ConnectTwoCoreMaxTurboRatio();

                ConnectThreeCoreMaxTurboRatio();

                ConnectFourCoreMaxTurboRatio();



                // Binding may raise the change handlers, which latch these flags. Clearing both
                // after all Connect calls makes the freshly loaded state the clean baseline, so
                // Apply stays a no-op until the user edits something.
                m_bRebootRequired = false;

                m_bChangesMade = false;

                // The panel reflects the restart marks set by the Connect calls above.
                ShowRebootPanel();

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                ErrorWindow objError = new ErrorWindow(Resource.ErrorManualProcConnection, objException);

                objError.ShowDialog();

                this.Close();

            }

            LoggerProxy.LogDebugMessage("ProcessorPalette.ProcessorPalette_Loaded", "Successfully connected the processor palette UI components to the CPU parameters in the XTU service.");

        }



        #endregion



        #region Reset



        /// <summary>

        /// Function to reset the dropdown boxes and checkbox to default values

        /// </summary>

        public override void ResetPaletteValues() {

            // Before Loaded has set the parameter set, there is nothing to reset against.
            if (null == m_objManualTuneInputProcessor) {

                return;

            }



            // Each control is handed to Reset with its own parameter, including controls dropped
            // from the layout, whose parameter is passed as null. The calls are independent of
            // each other, so their order only affects which change handlers Reset may raise first.
            Reset(EistModeCheckBox.CheckBox, m_objManualTuneInputProcessor.EISTEnable);

            Reset(MultiplierSettingCombo.ComboBox, m_objManualTuneInputProcessor.Multiplier);

            Reset(HostClockSettingCombo.ComboBox, m_objManualTuneInputProcessor.HostClockFrequency);

            Reset(CPUVoltageSettingCombo.ComboBox, m_objManualTuneInputProcessor.CpuVoltage);

            Reset(MCHVoltageSettingCombo.ComboBox, m_objManualTuneInputProcessor.MchVoltage);

            Reset(FSBVoltageSettingCombo.ComboBox, m_objManualTuneInputProcessor.FsbVoltage);

            Reset(TurboCurrentMaxCombo.ComboBox, m_objManualTuneInputProcessor.TurboCurrentMax);

            Reset(TurboCurrentOverrideCheck.CheckBox, m_objManualTuneInputProcessor.TurboCurrentLimiter);

            Reset(TurboModeCheckBox.CheckBox, m_objManualTuneInputProcessor.TurboModeEnable);

            Reset(TurboPllSwitchCheck.CheckBox, m_objManualTuneInputProcessor.PllSwitch);

            Reset(TurboPowerMaxCombo.ComboBox, m_objManualTuneInputProcessor.TurboPowerMax);

            Reset(TurboOneCoreMaxCombo.ComboBox, m_objManualTuneInputProcessor.OneCoreMaxTurboRatio);

            Reset(TurboTwoCoreMaxCombo.ComboBox, m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio);

            Reset(TurboThreeCoreMaxCombo.ComboBox, m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio);

            Reset(TurboFourCoreMaxCombo.ComboBox, m_objManualTuneInputProcessor.FourCoreMaxTurboRatio);



            // Recomputed once, after all resets, so the flag reflects the final state. If every
            // control now matches its parameter, a later Apply does nothing.
            UpdateChangesFlag();

        }



        #endregion



        #endregion



        /// <summary>

        /// Release all the contained resource

        /// </summary>

        protected virtual void Dispose(bool disposing) {

            // Disconnects only on the explicit dispose path; with disposing false, nothing is
            // released.
            if (disposing) {

                m_objManualTune.DisconnectProcessor();

            }

        }



        /// <summary>

        /// Function to log informative message while applying chnages

        /// </summary>

        protected override void LogInformativeMessage() {

            // Only the five base settings are logged; the turbo and EIST values are not. Each is
            // skipped when nothing is selected, since calling ToString on a null SelectedItem
            // would throw. ApplyProcessorValues calls this after a successful service call.
            if (null != MultiplierSettingCombo.ComboBox.SelectedItem) {

                LoggerProxy.LogInfoMessage(Resource.Multiplier_Value, MultiplierSettingCombo.ComboBox.SelectedItem.ToString());

            }

            if (null != HostClockSettingCombo.ComboBox.SelectedItem) {

                LoggerProxy.LogInfoMessage(Resource.HostClockFreq_Value, HostClockSettingCombo.ComboBox.SelectedItem.ToString());

            }

            if (null != CPUVoltageSettingCombo.ComboBox.SelectedItem) {

                LoggerProxy.LogInfoMessage(Resource.CPUVolt_Value, CPUVoltageSettingCombo.ComboBox.SelectedItem.ToString());

            }

            if (null != MCHVoltageSettingCombo.ComboBox.SelectedItem) {

                LoggerProxy.LogInfoMessage(Resource.MCHVolt_Value, MCHVoltageSettingCombo.ComboBox.SelectedItem.ToString());

            }

            if (null != FSBVoltageSettingCombo.ComboBox.SelectedItem) {

                LoggerProxy.LogInfoMessage(Resource.FSBVolt_Value, FSBVoltageSettingCombo.ComboBox.SelectedItem.ToString());

            }

        }



        #region ConnectUI



        /// <summary>

        /// Function to connect processor Multiplier to the multiplier drop down

        /// </summary>

        private void ConnectCPUMultiplier() {

            // The base-setting bindings differ from the turbo ones: their controls sit directly in
            // spProcessor, they call the service's RequiresReboot directly, they enable both the
            // wrapper and its inner combo box, and on an exception they show an ErrorWindow as
            // well as logging.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectCPUMultiplier", "Attempting to connect the CPU multiplier drop down list to the multiplier parameter in the XTU service.");

            try {

                // A null Multiplier removes the combo box from spProcessor; its field stays in use
                // by reset, logging and change tracking.
                if (null == m_objManualTuneInputProcessor.Multiplier) {

                    spProcessor.Children.Remove(MultiplierSettingCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectCPUMultiplier", "Failed to connect the CPU multiplier drop down list to the multiplier parameter in the XTU service.");

                    return;

                }



                MultiplierSettingCombo.IsRebootRequired = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.Multiplier);

                bEnabled = m_objManualTune.ConnectCpuMultiplier(m_objManualTuneInputProcessor.Multiplier, MultiplierSettingCombo.ComboBox, m_bAutoApply);

                // The wrapper control and its inner combo box both follow the bind result.
                MultiplierSettingCombo.IsEnabled = bEnabled;

                MultiplierSettingCombo.ComboBox.IsEnabled = bEnabled;

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                ErrorWindow objError = new ErrorWindow(Resource.ErrorManualProcConnection, objException);

                objError.ShowDialog();

            }

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectCPUMultiplier", "Successfully connected the CPU multiplier drop down list to the multiplier parameter in the XTU service.");

        }



        /// <summary>

        /// Function to connect processor host clock frequency to the host clock drop down

        /// </summary>

        private void ConnectHostClockFrequency() {

            // Same steps as ConnectCPUMultiplier, for the host clock frequency.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectHostClockFrequency", "Attempting to connect the host clock frequency drop down list to the host clock frequency parameter in the XTU service.");

            try {

                if (null == m_objManualTuneInputProcessor.HostClockFrequency) {

                    spProcessor.Children.Remove(HostClockSettingCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectHostClockFrequency", "Failed to connect the host clock frequency drop down list to the host clock frequency parameter in the XTU service.");

                    return;

                }



                HostClockSettingCombo.IsRebootRequired = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.HostClockFrequency);

                bEnabled = m_objManualTune.ConnectHostClockFrequency(m_objManualTuneInputProcessor.HostClockFrequency, HostClockSettingCombo.ComboBox, m_bAutoApply);

                HostClockSettingCombo.IsEnabled = bEnabled;

                HostClockSettingCombo.ComboBox.IsEnabled = bEnabled;

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                ErrorWindow objError = new ErrorWindow(Resource.ErrorManualProcConnection, objException);

                objError.ShowDialog();

            }

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectHostClockFrequency", "Successfully connected the host clock frequency drop down list to the host clock frequency parameter in the XTU service.");

        }



        /// <summary>

        /// Function to connect processor CPU voltage to the CPU voltage drop down

        /// </summary>

        private void ConnectCPUVoltage() {

            // Same steps as ConnectCPUMultiplier, for the CPU voltage.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectCPUVoltage", "Attempting to connect the CPU voltage drop down list to the CPU voltage parameter in the XTU service.");

            try {

                if (null == m_objManualTuneInputProcessor.CpuVoltage) {

                    spProcessor.Children.Remove(CPUVoltageSettingCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectCPUVoltage", "Failed to connect the CPU voltage drop down list to the CPU voltage parameter in the XTU service.");

                    return;

                }



                CPUVoltageSettingCombo.IsRebootRequired = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.CpuVoltage);

                bEnabled = m_objManualTune.ConnectCpuVoltage(m_objManualTuneInputProcessor.CpuVoltage, CPUVoltageSettingCombo.ComboBox, m_bAutoApply);

                CPUVoltageSettingCombo.IsEnabled = bEnabled;

                CPUVoltageSettingCombo.ComboBox.IsEnabled = bEnabled;

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                ErrorWindow objError = new ErrorWindow(Resource.ErrorManualProcConnection, objException);

                objError.ShowDialog();

            }

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectCPUVoltage", "Successfully connected the CPU voltage drop down list to the CPU voltage parameter in the XTU service.");

        }



        /// <summary>

        /// Function to connect processor chipset voltages to the chipset voltage drop downs

        /// </summary>

        private void ConnectFSBVoltage() {

            // Same steps as ConnectCPUMultiplier, for the FSB voltage.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectFSBVoltage", "Attempting to connect the FSB voltage drop down list to the FSB voltage parameter in the XTU service.");

            try {

                if (null == m_objManualTuneInputProcessor.FsbVoltage) {

                    spProcessor.Children.Remove(FSBVoltageSettingCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectFSBVoltage", "Failed to connect the FSB voltage drop down list to the FSB voltage parameter in the XTU service.");

                    return;

                }



                FSBVoltageSettingCombo.IsRebootRequired = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.FsbVoltage);

                bEnabled = m_objManualTune.ConnectFsbVoltage(m_objManualTuneInputProcessor.FsbVoltage, FSBVoltageSettingCombo.ComboBox, m_bAutoApply);

                FSBVoltageSettingCombo.IsEnabled = bEnabled;

                FSBVoltageSettingCombo.ComboBox.IsEnabled = bEnabled;

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                ErrorWindow objError = new ErrorWindow(Resource.ErrorManualProcConnection, objException);

                objError.ShowDialog();

            }

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectFSBVoltage", "Successfully connected the FSB voltage drop down list to the FSB voltage parameter in the XTU service.");

        }



        /// <summary>

        /// Function to connect processor chipset voltages to the chipset voltage drop downs

        /// </summary>

        private void ConnectMCHVoltage() {

            // Same steps as ConnectCPUMultiplier, for the MCH voltage.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectMCHVoltage", "Attempting to connect the MCH voltage drop down list to the MCH voltage parameter in the XTU service.");

            try {

                if (null == m_objManualTuneInputProcessor.MchVoltage) {

                    spProcessor.Children.Remove(MCHVoltageSettingCombo);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectMCHVoltage", "Failed to connect the MCH voltage drop down list to the MCH voltage parameter in the XTU service.");

                    return;

                }



                MCHVoltageSettingCombo.IsRebootRequired = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.MchVoltage);

                // The MCH voltage is bound through ConnectMemoryVoltage, while the other settings
                // use a method named after their own setting.
                bEnabled = m_objManualTune.ConnectMemoryVoltage(m_objManualTuneInputProcessor.MchVoltage, MCHVoltageSettingCombo.ComboBox, m_bAutoApply);

                MCHVoltageSettingCombo.IsEnabled = bEnabled;

                MCHVoltageSettingCombo.ComboBox.IsEnabled = bEnabled;

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

                ErrorWindow objError = new ErrorWindow(Resource.ErrorManualProcConnection, objException);

                objError.ShowDialog();

            }

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectMCHVoltage", "Successfully connected the MCH voltage drop down list to the MCH voltage parameter in the XTU service.");

        }



        /// <summary>

        /// Function to connect processor EIST to the EIST check box

        /// </summary>

        private void ConnectEistSwitch() {

            // Binds EIST the way the turbo switches are bound: the null-guarded RequiresReboot
            // helper, the inner check box enabled from the bind result, and errors only logged,
            // not shown.
            bool bEnabled = false;

            LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectEistSwitch", "Attempting to connect to the EISTEnable parameter in the XTU service.");

            try {

                if (null == m_objManualTuneInputProcessor.EISTEnable) {

                    spProcessor.Children.Remove(EistModeCheckBox);

                    LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectEistSwitch", "Failed to connect to the EISTEnable parameter in the XTU service.");

                    return;

                }

                EistModeCheckBox.IsRebootRequired = RequiresReboot(m_objManualTuneInputProcessor.EISTEnable);

                bEnabled = m_objManualTune.ConnectEISTEnabled(m_objManualTuneInputProcessor.EISTEnable, EistModeCheckBox.CheckBox, m_bAutoApply);

                EistModeCheckBox.CheckBox.IsEnabled = bEnabled;

                LoggerProxy.LogDebugMessage("ProcessorPalette.ConnectEistSwitch", "Successfully connected to the EISTEnable parameter in the XTU service.");

            } catch (Exception objException) {

                LoggerProxy.LogException(Resource.Error, objException);

            }

        }



        #endregion



        #region Functions



        /// <summary>

        /// Function to set flag for enabling Apply button

        /// The flag will be set on only if the user change any values from pre loaded value

        /// </summary>

        private void UpdateChangesFlag() {

            // Starts clean and ORs in every control's comparison. The |= operator on bool does not
            // short-circuit, so every IsChanged call runs even after one has reported a change.
            // Example: if only TurboPowerMaxCombo differs, fourteen false results and one true
            // result leave bDirty true, and Apply proceeds.
            bool bDirty = false;

            // With no parameter set yet, nothing can differ, so the flag is cleared.
            if (null == m_objManualTuneInputProcessor) {

                m_bChangesMade = bDirty;

                return;

            }



            // Controls removed from the layout are still compared, with their parameter passed as
            // null.
            bDirty |= IsChanged(MultiplierSettingCombo, m_objManualTuneInputProcessor.Multiplier);

            bDirty |= IsChanged(HostClockSettingCombo, m_objManualTuneInputProcessor.HostClockFrequency);

            bDirty |= IsChanged(CPUVoltageSettingCombo, m_objManualTuneInputProcessor.CpuVoltage);

            bDirty |= IsChanged(MCHVoltageSettingCombo, m_objManualTuneInputProcessor.MchVoltage);

            bDirty |= IsChanged(FSBVoltageSettingCombo, m_objManualTuneInputProcessor.FsbVoltage);

            bDirty |= IsChanged(TurboOneCoreMaxCombo, m_objManualTuneInputProcessor.OneCoreMaxTurboRatio);

            bDirty |= IsChanged(TurboTwoCoreMaxCombo, m_objManualTuneInputProcessor.TwoCoreMaxTurboRatio);

            bDirty |= IsChanged(TurboThreeCoreMaxCombo, m_objManualTuneInputProcessor.ThreeCoreMaxTurboRatio);

            bDirty |= IsChanged(TurboFourCoreMaxCombo, m_objManualTuneInputProcessor.FourCoreMaxTurboRatio);

            bDirty |= IsChanged(TurboCurrentMaxCombo, m_objManualTuneInputProcessor.TurboCurrentMax);

            bDirty |= IsChanged(TurboCurrentOverrideCheck, m_objManualTuneInputProcessor.TurboCurrentLimiter);

            bDirty |= IsChanged(TurboModeCheckBox, m_objManualTuneInputProcessor.TurboModeEnable);

            bDirty |= IsChanged(TurboPllSwitchCheck, m_objManualTuneInputProcessor.PllSwitch);

            bDirty |= IsChanged(TurboPowerMaxCombo, m_objManualTuneInputProcessor.TurboPowerMax);

            bDirty |= IsChanged(EistModeCheckBox, m_objManualTuneInputProcessor.EISTEnable);



            // Besides Loaded's reset, this is the only write of m_bChangesMade shown;
            // ApplyProcessorValues reads it to decide whether to call the service.
            m_bChangesMade = bDirty;

        }



        #endregion



        #region Event Handlers



        /// <summary>

        /// Handle selection changes of the comboboxes - for CPU Multipliers

        /// </summary>

        /// <param name="objSender">UI element generating event</param>

        /// <param name="objEventArgs">Parameters of the event</param>

        private void MultiplierSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs) {

            // The base-setting handlers mirror the turbo ones, but they pass the parameter to the
            // service's RequiresReboot directly instead of through the null-guarded helper.
            bool bReboot = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.Multiplier);

            if (bReboot) {

                m_bRebootRequired = true;

            }

            MultiplierSettingCombo.IsRebootRequired = bReboot;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for Host  Clock settings

        /// </summary>

        /// <param name="objSender">UI element generating event</param>

        /// <param name="objEventArgs">Parameters of the event</param>

        private void HostClockSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs) {

            // Same steps for the host clock combo box.
            bool bReboot = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.HostClockFrequency);

            if (bReboot) {

                m_bRebootRequired = true;

            }

            HostClockSettingCombo.IsRebootRequired = bReboot;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for Chipset Voltage Settings

        /// </summary>

        /// <param name="objSender">UI element generating event</param>

        /// <param name="objEventArgs">Parameters of the event</param>

        private void FsbVoltDropDown_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs) {

            // Same steps for the FSB voltage combo box.
            bool bReboot = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.FsbVoltage);

            if (bReboot) {

                m_bRebootRequired = true;

            }

            FSBVoltageSettingCombo.IsRebootRequired = bReboot;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for Chipset Voltage Settings

        /// </summary>

        /// <param name="objSender">UI element generating event</param>

        /// <param name="objEventArgs">Parameters of the event</param>

        private void MchVoltDropDown_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs) {

            // Same steps for the MCH voltage combo box.
            bool bReboot = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.MchVoltage);

            if (bReboot) {

                m_bRebootRequired = true;

            }

            MCHVoltageSettingCombo.IsRebootRequired = bReboot;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Handle selection changes of the comboboxes - for CPU Voltage settings

        /// </summary>

        /// <param name="objSender">UI element generating event</param>

        /// <param name="objEventArgs">Parameters of the event</param>

        private void CpuVoltDropDown_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs) {

            // Same steps for the CPU voltage combo box.
            bool bReboot = m_objPerfTuneClient.PerfTune.ManualTune.RequiresReboot(m_objManualTuneInputProcessor.CpuVoltage);

            if (bReboot) {

                m_bRebootRequired = true;

            }

            CPUVoltageSettingCombo.IsRebootRequired = bReboot;

            UpdateChangesFlag();

        }



        /// <summary>

        /// Show reboot message panel if reboot required

        /// </summary>

        private void ShowRebootPanel() {

            // The panel shows if any tested control carries a restart mark, whether or not its
            // value changed. Example: if only TurboPowerMaxCombo was marked when it was connected,
            // the OR is true and the panel becomes visible; with no marks, it collapses.
            if ((true == MultiplierSettingCombo.IsRebootRequired) ||

                (true == HostClockSettingCombo.IsRebootRequired) ||

                (true == CPUVoltageSettingCombo.IsRebootRequired) ||

                (true == MCHVoltageSettingCombo.IsRebootRequired) ||

                (true == FSBVoltageSettingCombo.IsRebootRequired) ||

                (true == TurboCurrentMaxCombo.IsRebootRequired) ||

                (true == TurboCurrentOverrideCheck.IsRebootRequired) ||

                (true == TurboFourCoreMaxCombo.IsRebootRequired) ||

                (true == TurboModeCheckBox.IsRebootRequired) ||

                (true == TurboOneCoreMaxCombo.IsRebootRequired) ||

                (true == TurboPllSwitchCheck.IsRebootRequired) ||

                (true == TurboPowerMaxCombo.IsRebootRequired) ||

                (true == TurboThreeCoreMaxCombo.IsRebootRequired) ||

                (true == TurboTwoCoreMaxCombo.IsRebootRequired) ||

                (true == EistModeCheckBox.IsRebootRequired))

                rebootPanel.Visibility = Visibility.Visible;

            else

                rebootPanel.Visibility = Visibility.Collapsed;

        }



        /// <summary>

        /// Event handler for checking the state of the reboot checkbox for EIST

        /// </summary>

        /// <param name="sender">UI element generating event</param>

        /// <param name="e">Parameters of the event</param>

        private void EistModeCheckBox_CheckChanged(object sender, RoutedEventArgs e) {

            // Uses the null-guarded helper, so an absent EIST parameter reads as needing no
            // restart and never sets the latch.
            bool rebootRequired = RequiresReboot(m_objManualTuneInputProcessor.EISTEnable);

            if (rebootRequired)

                m_bRebootRequired = true;



            EistModeCheckBox.IsRebootRequired = rebootRequired;

            UpdateChangesFlag();

        }



        #endregion

    }



}
