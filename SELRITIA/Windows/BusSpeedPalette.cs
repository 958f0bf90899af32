/*
 * Drives a floating settings palette that binds five drop-down lists and one read-only label to
 * bus and processor parameters exposed by the tuning service client. When the window loads, it
 * caches the service's ManualTune, Bus and Processor inputs, then runs one Connect method per
 * control. Each Connect method removes its control from spBusSpeed when the parameter is absent;
 * otherwise it binds the control, records whether the parameter needs a restart and subscribes a
 * change handler. The change handlers and ResetPaletteValues all end in UpdateChangesFlag, which
 * sets m_bChangesMade, and ApplyBusValues sends values to the service only when that flag is set.
 * The cached input fields stay null until the load handler runs, and UpdateChangesFlag and
 * ResetPaletteValues return early while the bus field is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Intel.PerfTune.Public;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.CustomControls;

namespace Intel.SELRITIA.Windows
{
    public partial class BusSpeedPalette : Palette, IDisposable
    {
        /// <summary>
        /// Local Manual Tune Input Bus object
        /// </summary>
        private IManualTuneInputBus m_objManualTuneInputBus;

        /// <summary>
        /// Local Manual Tune Input Processor object
        /// </summary>
        private IManualTuneInputProcessor m_objManualTuneInputProcessor;

        /// <summary>
        /// Local Manual Tune Input object
        /// </summary>
        private IManualTuneInput m_objManualTuneInput;

        /// <summary>
        /// Constructor - all parameters are passed by MainWindow
        /// </summary>
        /// <param name="objClient">Client connected to the tuning service</param>
        /// <param name="dX">Horizontal position of the palette</param>
        /// <param name="dY">Vertical position of the palette</param>
        public BusSpeedPalette(PerfTuneClient objClient, Double dX, Double dY)
            : base(objClient, "BusSpeedPalette", "Bus_Speed.htm", dX, dY)
        {
            // Builds the named controls from the markup, so fields such as spBusSpeed and the
            // setting combos can be used only after this call. The palette name and help page
            // passed to the base constructor are reused later, for example in the feature-usage
            // keys built from m_strPaletteName.
            InitializeComponent();
        }

        /// <summary>
        /// Applies the bus values as defined in the drop down lists to the tuning service
        /// </summary>
        public void ApplyBusValues()
        {
            // When nothing differs from the service values, applying does nothing: for example,
            // opening the palette and pressing Apply without touching a list returns here with no
            // log entry and no service call.
            if (!m_bChangesMade)
            {
                return;
            }

            // The usage key is composed from the palette name, so with the name given in the
            // constructor it ends in BusSpeedPalette.ApplyValues.
            LogFeatureUsage("SELRITIA." + m_strPaletteName + ".ApplyValues");

            try
            {
                // The order matters: the values are sent first, the selections that were applied
                // are then logged, and the change flag is recomputed only after the service has
                // accepted the values.
                m_objManualTune.ApplyBusValues();
                LogInformativeMessage();
                UpdateChangesFlag();
            }
            catch (Exception objException)
            {
                // A failure is logged and not rethrown, so the caller gets no signal that the
                // apply failed. Because UpdateChangesFlag is skipped on this path, m_bChangesMade
                // keeps its earlier value and a later Apply will try again.
                Intel.SELRITIA.Logging.LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
            }
        } // ApplyBusValues

        #region IDisposable implementation
        /// <summary>
        /// From IDisposable - releases allocated resources
        /// </summary>
        public void Dispose()
        {
            // Runs the managed cleanup path and then tells the runtime not to run a finalizer for
            // this object, following the standard dispose pattern.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Resets the performance setting to the original values updated at the pages initialization
        /// </summary>
        public override void ResetPaletteValues()
        {
            // Before the load handler has cached the service inputs there is nothing to reset
            // against, so a reset on an unloaded palette does nothing.
            if (null == m_objManualTuneInputBus)
            {
                return;
            }

            // Each list is returned to the value of its own parameter. The PCI bus label is not
            // reset here because it is a read-only display with no selection of its own.
            Reset(PCIExpressFreqSettingCombo.ComboBox, m_objManualTuneInputBus.PcieFrequency);
            Reset(IOHVoltageSettingCombo.ComboBox, m_objManualTuneInputProcessor.IohVoltage);
            Reset(PCHVoltageSettingCombo.ComboBox, m_objManualTuneInputProcessor.PchVoltage);
            Reset(QuickPathInterconnectVoltageSettingCombo.ComboBox, m_objManualTuneInputProcessor.UncoreVoltage);
            Reset(QuickPathInterconnectMultiplierSettingCombo.ComboBox, m_objManualTuneInputProcessor.QpiMultiplier);

            // Recomputing after the reset normally clears m_bChangesMade, so a following Apply
            // returns at its first check.
            UpdateChangesFlag();
        } // ResetPaletteValues

        /// <summary>
        /// Update the PCI bus frequency label, which is not bound to any parameters.
        /// </summary>
        public void UpdateLabels()
        {
            // Refreshes only the PCI bus label, which is filled from the parameter's proposed
            // value rather than by a user selection.
            LoggerProxy.LogDebugMessage("BusSpeedPalette::UpdateLabels", "Updating labels");

            if (null != m_objManualTuneInputBus.PciFrequency)
            {
                LoggerProxy.LogDebugMessage("BusSpeedPalette::UpdateLabels", "Updating PCI bus label");
                // The explicit cast requires the parameter to be a float reader and throws
                // otherwise. ProposedValue is the value that is pending, not necessarily the one
                // already applied, and it is formatted with the same MHz resource format that
                // ConnectPCIBus uses.
                PCIBusFreqSettingLabel.Label.Content = String.Format(
                    global::Intel.SELRITIA.Windows.Resource.MHzFormat,
                    ((Intel.GenericParameters.ReadOnly.IParameterReader<float>)m_objManualTuneInputBus.PciFrequency).ProposedValue);
            }
        } // UpdateLabels

        /// <summary>
        /// Logs key values that might be used for informational purposes. Specifically, 
        /// this method logs the selected bus frequency, voltage and multiplier values.
        /// </summary>
        protected override void LogInformativeMessage()
        {
            // Writes one info line per list that has a selection, in the same order as the lists
            // appear on screen. A list with no selected item, such as one that was never filled,
            // is skipped and never causes a null dereference.
            if (null != PCIExpressFreqSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(
                    Intel.SELRITIA.Windows.Resource.PCIExpress_Value,
                    PCIExpressFreqSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != IOHVoltageSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(
                    Intel.SELRITIA.Windows.Resource.IOHVoltage_Value,
                    IOHVoltageSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != PCHVoltageSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(
                    Intel.SELRITIA.Windows.Resource.PCHVoltage_Value,
                    PCHVoltageSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != QuickPathInterconnectVoltageSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(
                    Intel.SELRITIA.Windows.Resource.QPIVoltage_Value,
                    QuickPathInterconnectVoltageSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != QuickPathInterconnectMultiplierSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(
                    Intel.SELRITIA.Windows.Resource.QPIMultiplier_Value,
                    QuickPathInterconnectMultiplierSettingCombo.ComboBox.SelectedItem.ToString());
            }
        } // LogInformativeMessage

        /// <summary>
        /// Used to dispose handles and allocation of memory; this is an IDisposable implementation
        /// </summary>
        /// <param name="bDisposing">True when called from Dispose</param>
        protected virtual void Dispose(bool bDisposing)
        {
            // Disconnecting happens only on the explicit Dispose path; a call with false does
            // nothing.
            if (bDisposing)
            {
                m_objManualTune.DisconnectBus();
            }
        }

        /// <summary>
        /// The BusSpeedPalette Loaded event is fired after the constructor returns.
        /// This event handler should be the first priority for pushing data from the XTU
        /// service to the UI controls.
        /// </summary>
        /// <param name="objSender">BusSpeedPalette object that owns this event.</param>
        /// <param name="objEventArgs">Event arguements.</param>
        private void BusSpeedPalette_Loaded(Object objSender, RoutedEventArgs objEventArgs)
        {
            // WPF can raise Loaded more than once for the same window, so this flag keeps the
            // palette-opened usage entry to a single record per instance.
            if (!m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA." + m_strPaletteName);
                m_bWindowLoadedLogged = true;
            }

            // Every link of the client chain is checked before anything is read from it. If the
            // service or its ManualTune input is unavailable, the user sees the bus connection
            // error, the palette closes, and none of the fields below are assigned.
            if ((m_objPerfTuneClient == null) || (m_objPerfTuneClient.PerfTune == null) ||
                (m_objPerfTuneClient.PerfTune.ManualTune == null))
            {
                ErrorWindow manTuneError = new ErrorWindow(Intel.SELRITIA.Windows.Resource.Manual_Tune_Bus,
                    Intel.SELRITIA.Windows.Resource.ErrorManualTuneBusConnection);
                manTuneError.ShowDialog();
                Close();
                return;
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.BusSpeedPalette_Loaded",
                "Attempting to connect the bus speed palette UI components to the bus parameters in the XTU service.");

            // Both results are taken before any dialog is shown, so a missing bus input and a
            // missing processor input each produce their own error message, with the bus message
            // shown first.
            bool bManTunedBusConnectSuccess = 
                (null != m_objPerfTuneClient.PerfTune.ManualTune.Bus);
            bool bManTuneProcessorConnectSuccess =
                (null != m_objPerfTuneClient.PerfTune.ManualTune.Processor);
            // The Connect methods ask m_objPerfTuneInput.ManualTune for reboot requirements, while
            // the change handlers ask m_objManualTuneInput. Both fields are assigned here from the
            // same PerfTune.ManualTune object.
            m_objPerfTuneInput = m_objPerfTuneClient.PerfTune;
            m_objManualTuneInput = m_objPerfTuneClient.PerfTune.ManualTune;

            if (!bManTunedBusConnectSuccess)
            {
                ErrorWindow manTuneError = new ErrorWindow(Intel.SELRITIA.Windows.Resource.Manual_Tune_Bus,
                    Intel.SELRITIA.Windows.Resource.ErrorManualTuneBusConnection);
                manTuneError.ShowDialog();
                Close();
            }

            if (!bManTuneProcessorConnectSuccess)
            {
                ErrorWindow manTuneError = new ErrorWindow(Intel.SELRITIA.Windows.Resource.Manual_Tune_Processor,
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection);
                manTuneError.ShowDialog();
                Close();
            }

            if (!bManTunedBusConnectSuccess || !bManTuneProcessorConnectSuccess)
            {
                return;
            }

            try
            {
                // The processor and bus inputs must be cached before the Connect calls, because
                // every Connect method and later UpdateChangesFlag and ResetPaletteValues read
                // them.
                m_objManualTuneInputProcessor = m_objPerfTuneClient.PerfTune.ManualTune.Processor;
                m_objManualTuneInputBus = m_objPerfTuneClient.PerfTune.ManualTune.Bus;

                // Each Connect method catches and reports its own exceptions, so one failing
                // control does not stop the rest from connecting. As a result the surrounding
                // catch mainly sees failures from reading the two inputs above or from
                // ShowRebootPanel.
                ConnectPCIExpressBus();
                ConnectPCIBus();
                ConnectIOHVoltage();
                ConnectPCHVoltage();
                ConnectQPIVoltage();
                ConnectQPIMultiplier();
                // Must run after every Connect call, because it reads the IsRebootRequired values
                // that those calls set on the combos.
                ShowRebootPanel();
                // A freshly loaded palette starts with no pending changes and no pending restart.
                // The panel shown above reflects which parameters need a restart, while
                // m_bRebootRequired starts false and becomes true only through the change
                // handlers.
                m_bRebootRequired = false;
                m_bChangesMade = false;
            }
            catch (Exception objException)
            {
                // Any exception from caching the inputs, connecting or showing the panel is
                // logged, shown to the user with its details, and the palette is closed.
                LoggerProxy.LogException(
                    Intel.SELRITIA.Windows.Resource.ErrorManualTuneBusConnection,
                    objException);
                ErrorWindow manTuneError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualTuneBusConnection,
                    objException);
                manTuneError.ShowDialog();
                Close();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.BusSpeedPalette_Loaded",
                "Successfully connected the bus speed palette UI components to the bus parameters in the XTU service.");
        } // BusSpeedPalette_Loaded

        /// <summary>
        /// Connect the PCI express bus drop down list to the XTU service.
        /// </summary>
        private void ConnectPCIExpressBus()
        {
            // Binds the PCI Express frequency list. Like the voltage and multiplier methods below,
            // it hides the control when the parameter is missing, asks the service whether the
            // parameter needs a restart, binds the list, subscribes the change handler and then
            // sets the reboot marker and enabled state.
            bool bConnected = false;
            bool bRebootRequired = false;

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCIExpressBus",
                "Attempting to connect the PCI express bus drop down list to the PCI express bus parameter in the XTU service.");

            try
            {
                // A null parameter means the service does not expose this setting on the current
                // system.
                bConnected = null != m_objManualTuneInputBus.PcieFrequency;

                // Hide this panel if the parameter object is not exposed to the UI.
                if (!bConnected)
                {
                    // Removing the combo from the stack panel drops it from the layout, so the
                    // remaining settings close up with no empty row. The early return leaves it
                    // unbound and without a change handler.
                    spBusSpeed.Children.Remove(PCIExpressFreqSettingCombo);
                    LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCIExpressBus",
                        "Failed to connect the PCI express bus drop down list to the PCI express bus parameter in the XTU service.");
                    return;
                }

                // Do not show the reboot panel if the parameter does not require reboot
                bRebootRequired = m_objPerfTuneInput.ManualTune.RequiresReboot(
                    m_objManualTuneInputBus.PcieFrequency as Intel.GenericParameters.ReadOnly.IParameterReader);

                // bConnected is reused to hold the result of the binding call. If that call
                // returns false, the list stays on screen but is disabled below.
                bConnected = m_objManualTune.ConnectPcieFrequency<float>(
                    m_objManualTuneInputBus.PcieFrequency,
                    PCIExpressFreqSettingCombo.ComboBox, m_bAutoApply);

                // The handler is attached only after the binding call has run, so any
                // SelectionChanged raised while the list is being bound fires before this handler
                // is attached and does not reach it.
                PCIExpressFreqSettingCombo.ComboBox.SelectionChanged += 
                    new SelectionChangedEventHandler(PCIExpressFreqSettingCombo_ValueChanged);

                // Marks the control with the reboot requirement found before binding;
                // ShowRebootPanel later reads this value.
                PCIExpressFreqSettingCombo.IsRebootRequired = bRebootRequired;
                PCIExpressFreqSettingCombo.ComboBox.IsEnabled = bConnected;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
                ErrorWindow manTuneProcError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection,
                    objException);
                manTuneProcError.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCIExpressBus",
                "Successfully connected the PCI express bus drop down list to the PCI express bus parameter in the XTU service.");
        } // ConnectPCIExpressBus

        /// <summary>
        /// Connect the PCI bus label to the XTU service.
        /// </summary>
        private void ConnectPCIBus()
        {
            // Binds the read-only PCI bus frequency label. Unlike the list methods, it has no
            // reboot check, no change handler and no enabled state, and it ignores the binding
            // call's result.
            bool bConnected = false;

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCIBus",
                "Attempting to connect the PCI bus drop down list to the PCI bus parameter in the XTU service.");

            try
            {
                // A null PCI frequency parameter means there is nothing to display, so the label
                // is removed from the stack panel instead.
                bConnected = null != m_objManualTuneInputBus.PciFrequency;

                // Hide this label if the parameter object is not exposed to the UI.
                if (!bConnected)
                {
                    spBusSpeed.Children.Remove(PCIBusFreqSettingLabel);
                    LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCIBus",
                        "Failed to connect the PCI bus drop down list to the PCI bus parameter in the XTU service.");
                    return;
                }

                // The label text uses the same MHz resource format as UpdateLabels, so both paths
                // show the value the same way.
                m_objManualTune.ConnectPciFrequency<float>(
                    Intel.SELRITIA.Windows.Resource.MHzFormat,
                    m_objManualTuneInputBus.PciFrequency,
                    PCIBusFreqSettingLabel.Label);
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
                ErrorWindow manTuneProcError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection,
                    objException);
                manTuneProcError.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCIBus",
                "Successfully connected the PCI bus list to the PCI bus parameter in the XTU service.");
        } // ConnectPCIBus

        /// <summary>
        /// Connect the IOH Voltage drop down list to the XTU service.
        /// </summary>
        private void ConnectIOHVoltage()
        {
            // Follows the same steps as the PCI Express method for IohVoltage. Here the parameter
            // is passed to RequiresReboot directly, without the cast to the read-only reader that
            // the PCI Express method uses.
            bool bConnected = false;
            bool bRebootRequired = false;

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectIOHVoltage",
                "Attempting to connect the IOH Voltage drop down list to the Intel Quick Path Interconnect® Voltage parameter in the XTU service.");

            try
            {
                // Hiding, reboot marking and enabling depend only on this processor parameter, not
                // on whether the other settings are present.
                bConnected = null != m_objManualTuneInputProcessor.IohVoltage;

                // Hide this panel if the parameter object is not exposed to the UI.
                if (!bConnected)
                {
                    spBusSpeed.Children.Remove(IOHVoltageSettingCombo);
                    LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectIOHVoltage",
                        "Failed to connect the IOH Voltage drop down list to the Intel Quick Path Interconnect® Voltage parameter in the XTU service.");
                    return;
                }

                // Do not show the reboot panel if the parameter does not require reboot
                bRebootRequired = m_objPerfTuneInput.ManualTune.RequiresReboot(
                    m_objManualTuneInputProcessor.IohVoltage);

                bConnected = m_objManualTune.ConnectIOHVoltage<float>(
                    m_objManualTuneInputProcessor.IohVoltage,
                    IOHVoltageSettingCombo.ComboBox, m_bAutoApply);

                IOHVoltageSettingCombo.ComboBox.SelectionChanged += 
                    new SelectionChangedEventHandler(IOHVoltageSettingCombo_ValueChanged);

                IOHVoltageSettingCombo.IsRebootRequired = bRebootRequired;
                IOHVoltageSettingCombo.ComboBox.IsEnabled = bConnected;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
                ErrorWindow manTuneProcError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection,
                    objException);
                manTuneProcError.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectIOHVoltage",
                "Successfully connected the IOH Voltage drop down list to the Intel Quick Path Interconnect® Voltage parameter in the XTU service.");
        } // ConnectIOHVoltage

        /// <summary>
        /// Connect the PCH Voltage drop down list to the XTU service.
        /// </summary>
        private void ConnectPCHVoltage()
        {
            // Follows the same hide, reboot check, bind and subscribe sequence for the PchVoltage
            // parameter of the processor input.
            bool bConnected = false;
            bool bRebootRequired = false;

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCHVoltage",
                "Attempting to connect the PCH Voltage drop down list to the IManualTuneInputProcessor.PchVoltage parameter in the XTU service.");

            try
            {
                // When PchVoltage is null the PCH combo is removed and the other settings are
                // unaffected.
                bConnected = null != m_objManualTuneInputProcessor.PchVoltage;

                // Hide this panel if the parameter object is not exposed to the UI.
                if (!bConnected)
                {
                    spBusSpeed.Children.Remove(PCHVoltageSettingCombo);
                    LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCHVoltage",
                        "Failed to connect the PCH Voltage drop down list to the IManualTuneInputProcessor.PchVoltage parameter in the XTU service.");
                    return;
                }

                // Do not show the reboot panel if the parameter does not require reboot
                bRebootRequired = m_objPerfTuneInput.ManualTune.RequiresReboot(
                    m_objManualTuneInputProcessor.PchVoltage);

                bConnected = m_objManualTune.ConnectPchVoltage<float>(
                    m_objManualTuneInputProcessor.PchVoltage,
                    PCHVoltageSettingCombo.ComboBox, m_bAutoApply);

                PCHVoltageSettingCombo.ComboBox.SelectionChanged += 
                    new SelectionChangedEventHandler(PCHVoltageSettingCombo_ValueChanged);

                PCHVoltageSettingCombo.IsRebootRequired = bRebootRequired;
                PCHVoltageSettingCombo.ComboBox.IsEnabled = bConnected;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
                ErrorWindow manTuneProcError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection,
                    objException);
                manTuneProcError.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectPCHVoltage",
                "Successfully connected the PCH Voltage drop down list to the IManualTuneInputProcessor.PchVoltage parameter in the XTU service.");
        } // ConnectPCHVoltage

        /// <summary>
        /// Connect the Intel Uncore Voltage drop down list to the XTU service.
        /// </summary>
        private void ConnectQPIVoltage()
        {
            // Binds QuickPathInterconnectVoltageSettingCombo to the processor's UncoreVoltage
            // parameter using the same sequence as the other lists.
            bool bConnected = false;
            bool bRebootRequired = false;

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectQPIVoltage",
                "Attempting to connect the Intel Uncore Voltage drop down list to the Intel Uncore Voltage parameter in the XTU service.");

            try
            {
                // A missing UncoreVoltage removes only this combo; the multiplier list is
                // connected separately by the next method.
                bConnected = null != m_objManualTuneInputProcessor.UncoreVoltage;

                // Hide this panel if the parameter object is not exposed to the UI.
                if (!bConnected)
                {
                    spBusSpeed.Children.Remove(QuickPathInterconnectVoltageSettingCombo);
                    LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectQPIVoltage",
                        "Failed to connect the Intel Uncore Voltage drop down list to the Intel Uncore Voltage parameter in the XTU service.");
                    return;
                }

                // Do not show the reboot panel if the parameter does not require reboot
                bRebootRequired = m_objPerfTuneInput.ManualTune.RequiresReboot(
                    m_objManualTuneInputProcessor.UncoreVoltage);

                bConnected = m_objManualTune.ConnectQPIVoltage<float>(
                    m_objManualTuneInputProcessor.UncoreVoltage,
                    QuickPathInterconnectVoltageSettingCombo.ComboBox,
                    m_bAutoApply);

                QuickPathInterconnectVoltageSettingCombo.ComboBox.SelectionChanged += 
                    new SelectionChangedEventHandler(QuickPathInterconnectVoltage_ValueChanged);

                QuickPathInterconnectVoltageSettingCombo.IsRebootRequired = bRebootRequired;
                QuickPathInterconnectVoltageSettingCombo.ComboBox.IsEnabled = bConnected;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
                ErrorWindow manTuneProcError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection,
                    objException);
                manTuneProcError.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectQPIVoltage",
                "Successfully connected the Intel Uncore Voltage drop down list to the Intel Uncore Voltage parameter in the XTU service.");
        } // ConnectQPIVoltage

        /// <summary>
        /// Connect the Intel Uncore Multiplier drop down list to the XTU service.
        /// </summary>
        private void ConnectQPIMultiplier()
        {
            // Binds QuickPathInterconnectMultiplierSettingCombo to the processor's QpiMultiplier
            // parameter; this is the last list connected before the reboot panel is evaluated.
            bool bConnected = false;
            bool bRebootRequired = false;

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectQPIMultiplier",
                "Attempting to connect the Intel Uncore Multiplier drop down list to the Intel Uncore Multiplier parameter in the XTU service.");

            try
            {
                // When QpiMultiplier is null the multiplier combo is removed and the method
                // returns without subscribing a handler.
                bConnected = null != m_objManualTuneInputProcessor.QpiMultiplier;

                // Hide this panel if the parameter object is not exposed to the UI.
                if (!bConnected)
                {
                    spBusSpeed.Children.Remove(QuickPathInterconnectMultiplierSettingCombo);
                    LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectQPIMultiplier",
                        "Failed to connect the Intel Uncore Multiplier drop down list to the Intel Uncore Multiplier parameter in the XTU service.");
                    return;
                }

                // Do not show the reboot panel if the parameter does not require reboot
                bRebootRequired = m_objPerfTuneInput.ManualTune.RequiresReboot(
                    m_objManualTuneInputProcessor.QpiMultiplier);

                bConnected = m_objManualTune.ConnectQPIMultiplier<float>(
                    m_objManualTuneInputProcessor.QpiMultiplier,
                    QuickPathInterconnectMultiplierSettingCombo.ComboBox,
                    m_bAutoApply);

                QuickPathInterconnectMultiplierSettingCombo.ComboBox.SelectionChanged += 
                    new SelectionChangedEventHandler(QuickPathInterconnectMultiplier_ValueChanged);

                QuickPathInterconnectMultiplierSettingCombo.IsRebootRequired = bRebootRequired;
                QuickPathInterconnectMultiplierSettingCombo.ComboBox.IsEnabled = bConnected;
            }
            catch (Exception objException)
            {
                LoggerProxy.LogException(Intel.SELRITIA.Windows.Resource.Error, objException);
                ErrorWindow manTuneProcError = new ErrorWindow(
                    Intel.SELRITIA.Windows.Resource.ErrorManualProcConnection,
                    objException);
                manTuneProcError.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("BusSpeedPalette.ConnectQPIMultiplier",
                "Successfully connected the Intel Uncore Multiplier drop down list to the Intel Uncore Multiplier parameter in the XTU service.");
        } // ConnectQPIMultiplier

        /// <summary>
        /// Determines whether the user has changed any of the bus parameters.
        /// </summary>
        private void UpdateChangesFlag()
        {
            // Recomputes from scratch instead of setting or clearing one control's contribution,
            // so the result always reflects all five lists together.
            bool bChangesMade = false;

            // Before the load handler has cached the inputs, the palette reports no changes.
            if (null == m_objManualTuneInputBus)
            {
                m_bChangesMade = bChangesMade;
                return;
            }

            // The results are OR-ed together, so one differing list is enough. For example, if
            // only the PCH voltage differs, the sequence is false, false, true, false, false and
            // m_bChangesMade becomes true. The PCI bus label is not included because the user
            // cannot change it.
            bChangesMade |= IsChanged(PCIExpressFreqSettingCombo,
                m_objManualTuneInputBus.PcieFrequency);
            bChangesMade |= IsChanged(IOHVoltageSettingCombo,
                m_objManualTuneInputProcessor.IohVoltage);
            bChangesMade |= IsChanged(PCHVoltageSettingCombo,
                m_objManualTuneInputProcessor.PchVoltage);
            bChangesMade |= IsChanged(QuickPathInterconnectVoltageSettingCombo,
                m_objManualTuneInputProcessor.UncoreVoltage);
            bChangesMade |= IsChanged(QuickPathInterconnectMultiplierSettingCombo,
                m_objManualTuneInputProcessor.QpiMultiplier);

            m_bChangesMade = bChangesMade;
        } // UpdateChangesFlag

        /// <summary>
        /// Event handler for when the user changes the value of the PCI express frequency UI control.
        /// </summary>
        /// <param name="objSender">rference to object invoking this method</param>
        /// <param name="objEventArgs">event details for the invent</param>
        private void PCIExpressFreqSettingCombo_ValueChanged(
            Object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Asks the service whether the newly selected PCI Express value needs a restart and
            // updates only this control's marker with the answer.
            bool bRebootRequired = m_objManualTuneInput.RequiresReboot(
                m_objManualTuneInputBus.PcieFrequency as Intel.GenericParameters.ReadOnly.IParameterReader);

            PCIExpressFreqSettingCombo.IsRebootRequired = bRebootRequired;

            if (bRebootRequired)
            {
                // m_bRebootRequired is only ever set to true here, never cleared. For example, a
                // PCI Express change that needs a restart followed by a multiplier change that
                // does not still leaves the field true; only the load handler resets it to false.
                m_bRebootRequired = true;
            }

            // Every selection change re-evaluates the whole palette, so choosing the original
            // value again can clear m_bChangesMade.
            UpdateChangesFlag();
        } // PCIExpressFreqSettingCombo_ValueChanged

        /// <summary>
        /// Event handler for when the user changes the value of the IOH voltage UI control.
        /// </summary>
        /// <param name="sender">rference to object invoking this method</param>
        /// <param name="e">event details for the invent</param>
        private void IOHVoltageSettingCombo_ValueChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Applies the same reboot check and pending-change update to the IOH voltage list,
            // using its IohVoltage parameter.
            bool bRebootRequired = m_objManualTuneInput.RequiresReboot(
                m_objManualTuneInputProcessor.IohVoltage as Intel.GenericParameters.ReadOnly.IParameterReader);

            IOHVoltageSettingCombo.IsRebootRequired = bRebootRequired;

            if (bRebootRequired)
            {
                m_bRebootRequired = true;
            }

            UpdateChangesFlag();
        } // IOHVoltageSettingCombo_ValueChanged

        /// <summary>
        /// Event handler for when the user changes the value of the PCH voltage UI control.
        /// </summary>
        /// <param name="sender">rference to object invoking this method</param>
        /// <param name="e">event details for the invent</param>
        private void PCHVoltageSettingCombo_ValueChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Applies the same reboot check and pending-change update to the PCH voltage list,
            // using its PchVoltage parameter.
            bool bRebootRequired = m_objManualTuneInput.RequiresReboot(
                m_objManualTuneInputProcessor.PchVoltage as Intel.GenericParameters.ReadOnly.IParameterReader);

            PCHVoltageSettingCombo.IsRebootRequired = bRebootRequired;

            if (bRebootRequired)
            {
                m_bRebootRequired = true;
            }

            UpdateChangesFlag();
        } // PCHVoltageSettingCombo_ValueChanged

        /// <summary>
        /// Event handler for when the user changes the value of the Intel Uncore voltage UI control.
        /// </summary>
        /// <param name="sender">rference to object invoking this method</param>
        /// <param name="e">event details for the invent</param>
        private void QuickPathInterconnectVoltage_ValueChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Applies the same reboot check and pending-change update to the voltage list bound to
            // UncoreVoltage.
            bool bRebootRequired = m_objManualTuneInput.RequiresReboot(
                m_objManualTuneInputProcessor.UncoreVoltage as Intel.GenericParameters.ReadOnly.IParameterReader);

            QuickPathInterconnectVoltageSettingCombo.IsRebootRequired = bRebootRequired;

            if (bRebootRequired)
            {
                m_bRebootRequired = true;
            }

            UpdateChangesFlag();
        } // QuickPathInterconnectVoltage_ValueChanged

        /// <summary>
        /// Event handler for when the user changes the value of the Intel Uncore multiplier UI control.
        /// </summary>
        /// <param name="sender">rference to object invoking this method</param>
        /// <param name="e">event details for the invent</param>
        private void QuickPathInterconnectMultiplier_ValueChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Applies the same reboot check and pending-change update to the multiplier list bound
            // to QpiMultiplier.
            bool bRebootRequired = m_objManualTuneInput.RequiresReboot(
                m_objManualTuneInputProcessor.QpiMultiplier as Intel.GenericParameters.ReadOnly.IParameterReader);

            QuickPathInterconnectMultiplierSettingCombo.IsRebootRequired = bRebootRequired;

            if (bRebootRequired)
            {
                m_bRebootRequired = true;
            }

            UpdateChangesFlag();
        } // QuickPathInterconnectMultiplier_ValueChanged

        /// <summary>
        /// Show the reboot panel if any of the UI controls requires a reboot.
        /// </summary>
        private void ShowRebootPanel()
        {
            // One marked control is enough to show the panel. For example, if only the PCH voltage
            // combo is marked, the condition is true and the panel becomes visible. Collapsed,
            // rather than Hidden, removes the panel from the layout so it takes up no space when
            // no restart is needed.
            if (IOHVoltageSettingCombo.IsRebootRequired ||
                PCHVoltageSettingCombo.IsRebootRequired ||
                PCIExpressFreqSettingCombo.IsRebootRequired ||
                QuickPathInterconnectVoltageSettingCombo.IsRebootRequired ||
                QuickPathInterconnectMultiplierSettingCombo.IsRebootRequired)
            {
                rebootPanel.Visibility = Visibility.Visible;
            }
            else
            {
                rebootPanel.Visibility = Visibility.Collapsed;
            }
        } // ShowRebootPanel

    } // C# Class BusSpeedPalette

} // Intel.SELRITIA.Windows
