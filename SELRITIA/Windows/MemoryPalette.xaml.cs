/*
 * Binds the memory window's drop-down controls to memory and processor parameters exposed by a
 * tuning service, then tracks whether the user has altered them and whether a reboot will be
 * needed. When the window loads, the Loaded handler caches the service's manual-tune objects in
 * fields and calls one connector per parameter. Each connector removes its control when the
 * parameter is absent; otherwise it connects the control, records whether that parameter needs a
 * reboot and subscribes a selection handler. Every selection handler refreshes that control's
 * reboot marker and recomputes the shared changes flag by comparing all controls with their
 * parameters. Apply then sends pending values and logs them, reset pushes the service values back
 * into the controls, and dispose disconnects the timing link. Reset and the change check read
 * fields filled during load and do nothing until those fields are set.
 */
namespace Intel.SELRITIA.Windows
{
    #region Using Statements

    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Intel.SELRITIA.CustomControls;
    using Intel.SELRITIA.Logging;
    using Intel.PerfTune.Client;
    using Intel.PerfTune.Public;
    using Intel.SELRITIA.Windows.Properties;

    #endregion

    /// <summary>
    /// Interaction logic for MemoryPalette.xaml
    /// </summary>
    public partial class MemoryPalette : Palette, IDisposable
    {
        #region Private Data Members 

        /// <summary>
        /// Memory basics parameters: multiplier, frequency, reference frequency and voltage. Stays
        /// null until the Loaded handler copies it from the manual-tune object; while it is null,
        /// ResetPaletteValues returns without touching any control and UpdateChangesFlag forces the
        /// changes flag to false. Every memory-frequency connector checks it for null before
        /// reading a value from it, so a missing basics object only removes their controls instead
        /// of throwing.
        /// </summary>
        private IManualTuneInputMemoryBasics m_objManualTuneInputMemoryBasics = null;
        /// <summary>
        /// Manual-tune root from the service, assigned in the Loaded handler. It answers
        /// RequiresReboot for every parameter, exposes XMP support and the memory timing set, so
        /// IsXmpSupportEnabled, ConnectMemoryTimings and every value-changed handler dereference it
        /// and need it assigned first.
        /// </summary>
        private IManualTuneInput m_objManualTuneInput = null;
        /// <summary>
        /// System memory timing set, assigned only inside ConnectMemoryTimings after it confirms
        /// that MemoryTiming and SystemMemoryTiming both exist. ConnectCommandRate, all twelve
        /// timing connectors, their value-changed handlers, the reset and the change check read
        /// values from it, so all of them depend on that assignment having happened.
        /// </summary>
        private IMemoryTimingInput m_objMemoryTimingInput = null;

        /// <summary>
        /// Processor parameters, used here only for the uncore multiplier. Set in the Loaded
        /// handler next to the memory basics, before any connector runs, because
        /// ConnectUncoreMultiplier, the reset, the change check and the uncore handler all read it.
        /// </summary>
        private IManualTuneInputProcessor m_objManualTuneInputProcessor = null;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Brings up the memory window
        /// </summary>
        /// <param name="objClient">PerfTuneClient conduit to accessing the XTU Service</param>
        /// <param name="dX">Desktop x position for window.</param>
        /// <param name="dY">Desktop y position for window.</param>
        public MemoryPalette(PerfTuneClient objClient, double dX, double dY)
            : base(objClient, "MemoryPalette", "Adjust_memory_settings.htm", dX, dY)
        {
            // Creates the named XAML elements; until this runs the fields such as
            // XmpProfileSettingCombo are null, so it has to come before any control is touched,
            // including the width change below.
            this.InitializeComponent();

            // Widens only the XMP profile's inner drop-down to 100 device-independent units; every
            // other combo keeps the width its control gives it.
            XmpProfileSettingCombo.ComboBox.Width = 100;
        }

        #endregion

        #region Protected Properties 

        /// <summary>
        /// Gets a value indicating whether Xmp support is enabled.
        /// </summary>
        protected bool IsXmpSupportEnabled
        {
            // Reads m_objManualTuneInput, so evaluating this property before the Loaded handler
            // assigns that field throws instead of returning false.
            get { 
                // Support counts as enabled only when XmpSupport exists and bit 0 of its status is
                // set. For example a status of 3 gives 3 & 1 = 1, so true, while 2 gives 2 & 1 =
                // 0, so false, whatever the other bits hold. The null check short-circuits, so a
                // missing XmpSupport yields false without reading the status.
                return null != this.m_objManualTuneInput.XmpSupport 
                    && 1 == ((int)this.m_objManualTuneInput.XmpSupport.XmpSupportStatus & 1);
            }
        }

        #endregion

        #region Public Methods 

        /// <summary>
        /// Dispose of the palette's connections
        /// </summary>
        public void Dispose()
        {
            // Routes through the protected overload with true, which is the only path that
            // disconnects the memory timing from the tuning service.
            this.Dispose(true);
            // Tells the runtime not to run a finalizer for this object, since the disposing path
            // has already done the cleanup.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Apply these memory values
        /// </summary>
        public void ApplyMemoryValues()
        {
            // With no pending changes nothing is sent to the service, logged or recorded as
            // feature usage. m_bChangesMade is kept current by UpdateChangesFlag, which every
            // value-changed handler and the reset call, and the Loaded handler clears it after
            // connecting.
            if (!this.m_bChangesMade)
            {
                return;
            }

            // The usage key is built by prefixing 'SELRITIA.' to m_strPaletteName and an
            // '.ApplyValues' suffix, so it is written before the apply attempt and appears even
            // when applying fails.
            LogFeatureUsage("SELRITIA." + m_strPaletteName + ".ApplyValues");

            // Any failure while applying is logged and swallowed. Because the throw skips
            // UpdateChangesFlag, the changes flag stays true after a failure and a later apply
            // call will try again.
            try
            {
                // Sends the pending memory settings through the manual-tune connection; everything
                // after it in this block runs only if it returns without throwing.
                m_objManualTune.ApplyMemoryTiming();

                // Writes the value now selected in each drop-down to the log, so the log records
                // what the controls held when the apply call succeeded.
                LogInformativeMessage();

                // Recomputes the flag by comparing every control with its service parameter rather
                // than simply clearing it, so any control that still differs after the apply keeps
                // the flag set.
                UpdateChangesFlag();
            }
            catch(Exception e)
            {
                // Failures are only written to the log here; unlike the connection paths, no error
                // window is shown to the user.
                LoggerProxy.LogException(Resource.Error, e);
            }
        }

        /// <summary>
        /// Reset to original memory timing and frequency; dump user's changes
        /// </summary>
        public override void ResetPaletteValues()
        {
            // Reset needs both the memory basics and the timing set. If either was never connected
            // the method returns before touching any control and before UpdateChangesFlag, so the
            // changes flag keeps whatever value it had.
            if (null == m_objManualTuneInputMemoryBasics)
            {
                return;
            }

            if (null == m_objMemoryTimingInput)
            {
                return;
            }
            else
            {
                // Each Reset call pairs a drop-down with the service parameter it was connected
                // to, in the same pairing that UpdateChangesFlag uses with IsChanged; when a
                // parameter is added or renamed both lists need the same change, or reset and
                // change tracking disagree.
                Reset(this.UncoreMultiplerSettingCombo.ComboBox, this.m_objManualTuneInputProcessor.UncoreMultiplier);
                // The XMP combo is first reset to the selected profile; the index-zero rule
                // further down can then override this selection.
                if (null != this.m_objManualTuneInput.XmpSupport)
                {
                    Reset(this.XmpProfileSettingCombo.ComboBox, this.m_objManualTuneInput.XmpSupport.SelectedProfile);
                }

                // The four memory-basics values are reset next, each from the basics object
                // checked for null at the top.
                Reset(this.DDRMultiplerSettingCombo.ComboBox, m_objManualTuneInputMemoryBasics.MemoryMultiplier);
                Reset(this.MemFrequencySettingCombo.ComboBox, m_objManualTuneInputMemoryBasics.MemoryFrequencyMhz);
                Reset(this.MemReferenceFrequencySettingCombo.ComboBox, m_objManualTuneInputMemoryBasics.ReferenceFrequencyMhz);
                Reset(this.MemVoltageSettingCombo.ComboBox, m_objManualTuneInputMemoryBasics.MemoryVoltage);
                // Command rate is backed by the timing set's CPC value even though its control
                // sits in the frequency panel.
                Reset(this.CommandRateSettingCombo.ComboBox, m_objMemoryTimingInput.CPC);
                Reset(this.tCLSettingCombo.ComboBox, m_objMemoryTimingInput.tCL);
                Reset(this.tRCDSettingCombo.ComboBox, m_objMemoryTimingInput.tRCD);
                Reset(this.tRPSettingCombo.ComboBox, m_objMemoryTimingInput.tRP);
                // The tRAS control is backed by the service's tRASmin value; likewise the RFC, RRD
                // and tRD controls below are backed by tRFC, tRRD and Static_tRD.
                Reset(this.tRASSettingCombo.ComboBox, m_objMemoryTimingInput.tRASmin);
                Reset(this.RFCSettingCombo.ComboBox, m_objMemoryTimingInput.tRFC);
                Reset(this.RRDSettingCombo.ComboBox, m_objMemoryTimingInput.tRRD);
                Reset(this.tWRSettingCombo.ComboBox, m_objMemoryTimingInput.tWR);
                Reset(this.tWTRSettingCombo.ComboBox, m_objMemoryTimingInput.tWTR);
                Reset(this.tRTPSettingCombo.ComboBox, m_objMemoryTimingInput.tRTP);
                Reset(this.tRDSettingCombo.ComboBox, m_objMemoryTimingInput.Static_tRD);
                Reset(this.tFAWSettingCombo.ComboBox, m_objMemoryTimingInput.tFAW);
                Reset(this.tRCSettingCombo.ComboBox, m_objMemoryTimingInput.tRC);

                // When XMP is supported and its control was enabled during connection, the first
                // entry is forced. Setting SelectedIndex raises SelectionChanged whenever the
                // index actually changes, which runs XmpProfileSettingCombo_ValueChanged and marks
                // a reboot as required for the palette.
                if(this.IsXmpSupportEnabled && this.XmpProfileSettingCombo.IsEnabled)
                {
                    this.XmpProfileSettingCombo.ComboBox.SelectedIndex = 0;
                }
            }

            // Recomputed last so the flag reflects every control after all resets, including the
            // forced XMP index.
            this.UpdateChangesFlag();
        }

        #endregion

        #region Protected Methods 

        /// <summary>
        /// Dispose of managed and unmanaged resources
        /// </summary>
        /// <param name="bDisposing">True to dispose of the object, false otherwise</param>
        protected virtual void Dispose(bool bDisposing)
        {
            // Only an explicit Dispose call disconnects; with false nothing is released.
            if (bDisposing)
            {
                // Releases the memory timing connection held through m_objManualTune; it runs even
                // if the window never connected its timing controls.
                m_objManualTune.DisconnectMemoryTiming();
            }
        }

        /// <summary>
        /// Log information about typical memory settings
        /// </summary>
        protected override void LogInformativeMessage()
        {
            // Each block logs one control's current selection as text with a label, skipping
            // controls whose SelectedItem is null, such as a drop-down with nothing selected. The
            // order of these blocks is the order of the log entries.
            if (null != this.tCLSettingCombo.ComboBox.SelectedItem)
            {
                // The selected item is turned into text with ToString, so the logged value is
                // whatever text the item type produces.
                LoggerProxy.LogInfoMessage(Resource.tCL_Value, this.tCLSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tRPSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tRP_value, this.tRPSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tRCDSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tRCD_value, this.tRCDSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tRASSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tRAS_value, this.tRASSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.RFCSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tRFC_value, this.RFCSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.RRDSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tRRD_value, this.RRDSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tWRSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tWR_value, this.tWRSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tWTRSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tWTR_value, this.tWTRSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tRTPSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.tRTP_value, this.tRTPSettingCombo.ComboBox.SelectedItem.ToString());
            }

            // Unlike the other timings, tRD, tFAW and tRC use literal label strings instead of
            // resource strings, so their labels are not localised through the resource file.
            if (null != this.tRDSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage("tRD Value", this.tRDSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tFAWSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage("tFAW Value", this.tFAWSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.tRCSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage("tRC Value", this.tRCSettingCombo.ComboBox.SelectedItem.ToString());
            }

            // Frequency-panel values are logged after the timings, in the order uncore multiplier,
            // XMP profile, DDR multiplier, memory and reference frequency, voltage and command
            // rate.
            if (null != this.UncoreMultiplerSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.UncoreMultiplier_value, this.UncoreMultiplerSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.XmpProfileSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.XMPProfile_Value, this.XmpProfileSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.DDRMultiplerSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.DDRMultiplier_value, this.DDRMultiplerSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.MemFrequencySettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.MemoryFrq_value, this.MemFrequencySettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.MemReferenceFrequencySettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.ReferenceFreq_value, this.MemReferenceFrequencySettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.MemVoltageSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.MemoryVolt_value, this.MemVoltageSettingCombo.ComboBox.SelectedItem.ToString());
            }

            if (null != this.CommandRateSettingCombo.ComboBox.SelectedItem)
            {
                LoggerProxy.LogInfoMessage(Resource.CommandRate_value, this.CommandRateSettingCombo.ComboBox.SelectedItem.ToString());
            }
        }

        #endregion

        #region Private Event Handlers 

        /// <summary>
        /// Connect key UI objects with the values manipulated by the XTU service
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for mouse</param>
        private void MemoryPalette_Loaded(object objSender, RoutedEventArgs objEventArgs)
        {
            // WPF can raise Loaded more than once for the same window, for example when it is
            // reattached to the visual tree, so this flag keeps the feature-usage entry to the
            // first load of this instance.
            if (!m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA." + m_strPaletteName);
                m_bWindowLoadedLogged = true;
            }

            // The whole chain from client to PerfTune to ManualTune is checked. If any link is
            // null a modal error dialog is shown, the window is closed and the method returns
            // before any field is assigned or any control is connected.
            if ((null == m_objPerfTuneClient) || (null == m_objPerfTuneClient.PerfTune) || (null == m_objPerfTuneClient.PerfTune.ManualTune))
            {
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.Manual_Tune_Memory, Resource.ErrorManualMemoryConnection);
                objErrorWindow.ShowDialog();
                Close();
                return;
            }

            // Cached for the connectors: m_objPerfTuneInput feeds the frequency label through its
            // summary, while m_objManualTuneInput feeds reboot checks, XMP support and memory
            // timings.
            this.m_objPerfTuneInput = m_objPerfTuneClient.PerfTune;
            this.m_objManualTuneInput = m_objPerfTuneClient.PerfTune.ManualTune;

            // Debug entries bracket the connection work so the log shows where loading stopped.
            LoggerProxy.LogDebugMessage(
                "MemoryPalette.MemoryPalette_Loaded",
                @"Attempting to connect the memory palette UI components to the memory parameters in the XTU service.");

            // Availability of the memory basics and of the processor parameters is sampled once
            // here; each flag chooses which connection error message the user sees.
            bool bConnectMemoryBasics = null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics;
            bool bConnectProcessor = null != m_objPerfTuneClient.PerfTune.ManualTune.Processor;
            
            // Missing memory basics shows the memory connection error in a modal dialog and closes
            // the window.
            if (false == bConnectMemoryBasics)
            {
                // Display error string
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.Manual_Tune_Memory, Resource.ErrorManualMemoryConnection);
                objErrorWindow.ShowDialog();
                Close();
            }

            // Missing processor parameters shows the processor-specific error text rather than the
            // memory one.
            if (false == bConnectProcessor)
            {
                // Display error string
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.Manual_Tune_Processor, Resource.ErrorManualProcConnection);
                objErrorWindow.ShowDialog();
                Close();
                return;
            }

            // All connectors run inside one try. Each connector also catches its own exceptions,
            // so this outer handler is reached by failures outside them, such as in the field
            // assignments or when reading system data for the labels.
            try
            {
                // Both fields are assigned before any connector runs, because the connectors read
                // them.
                m_objManualTuneInputMemoryBasics = m_objManualTuneInput.MemoryBasics;
                m_objManualTuneInputProcessor = m_objPerfTuneClient.PerfTune.ManualTune.Processor;

                // Setup all the memory parameter UI objects
                this.ConnectMemoryFrequencyLabel();
                // Connector order matters where a step reads a field set by an earlier one; the
                // frequency label goes first and the uncore multiplier reads the processor field
                // assigned just above.
                this.ConnectUncoreMultiplier();
                this.ConnectDDRMultiplier();
                // ConnectMemoryTimings assigns m_objMemoryTimingInput and connects command rate
                // and all timings. If the service has no timing set the field stays null, and the
                // reset and change check then skip all work.
                this.ConnectMemoryTimings();
                this.ConnectMemoryFrequency();
                this.ConnectReferenceFrequency();
                this.ConnectMemoryVoltage();
                // XMP is connected last; when IsXmpSupportEnabled is false it removes its control
                // from the frequency panel instead of connecting it.
                this.ConnectXmpProfile();

                // Add detected memory type to GUI
                lblMemoryMode.Content = Intel.SELRITIA.SystemInformation.SystemData.MemoryType;

                // Add system memory to GUI
                lblTotalMemory.Content = string.Format(Resource.GBFormat, Intel.SELRITIA.SystemInformation.SystemData.SystemMemory);
                
                // Both flags are cleared only after every connector has run, so the window opens
                // with no pending changes and no reboot request, regardless of what happened while
                // connecting.
                m_bRebootRequired = false;
                m_bChangesMade = false;

                // Shows the reboot notice if any control was marked as needing a reboot while
                // connecting; this is the only place the notice can become visible.
                this.ShowRebootPanel();
            }
            catch(Exception e)
            {
                // A failure here is logged, reported in a modal error window that carries the
                // exception, and the window is closed.
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
                this.Close();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.MemoryPalette_Loaded",
                @"Successfully connected the memory palette UI components to the memory parameters in the XTU service.");
        }

        /// <summary>
        /// Connects the XMP profile drop-down to the selected-profile parameter, or removes it from
        /// the frequency panel when XMP support is not enabled. Errors are logged and shown in a
        /// dialog but do not close the window.
        /// </summary>
        private void ConnectXmpProfile()
        {
            bool bConnectXmp = false;
            
            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectXmpProfile",
                @"Attempting to connect the XmpProfileSettingCombo to the XmpSupport::SelectedProfile parameter in the XTU service.");
            try
            {
                // Uses IsXmpSupportEnabled, so it depends on m_objManualTuneInput having been
                // assigned by the Loaded handler.
                if (false == this.IsXmpSupportEnabled)
                {
                    // Removing the control takes it out of the layout, but the field still refers
                    // to it, so the reset, the logging and the reboot check keep reading it.
                    this.FrequencyStackPanel.Children.Remove(this.XmpProfileSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnectXmpProfile",
                        @"Failed to connect the XmpSupport::SelectedProfile in the XTU service.");
                    return;
                }

                // The generic call binds the combo to the profile parameter typed as XmpSelection
                // and passes m_bAutoApply through; its boolean result decides whether the control
                // can be used.
                bConnectXmp = m_objManualTune.ConnectXMPSupport<XmpSelection>(this.m_objManualTuneInput.XmpSupport.SelectedProfile, this.XmpProfileSettingCombo.ComboBox, this.m_bAutoApply);
                // The handler is attached after connecting, so a selection set while connecting
                // does not reach it and cannot raise the reboot flag.
                this.XmpProfileSettingCombo.ComboBox.SelectionChanged += this.XmpProfileSettingCombo_ValueChanged;
                // Both the wrapper and its inner ComboBox take the result; ResetPaletteValues
                // checks the wrapper's IsEnabled before forcing the first profile.
                this.XmpProfileSettingCombo.IsEnabled = bConnectXmp;
                this.XmpProfileSettingCombo.ComboBox.IsEnabled = bConnectXmp;
            }
            catch (Exception objException)
            {
                // Failures are logged and reported in a modal window, but the palette stays open
                // and the remaining setup continues.
                LoggerProxy.LogException(Resource.Error, objException);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, objException);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectXmpProfile",
                @"Successfully connected the XmpProfileSettingCombo to the XmpSupport::SelectedProfile parameter in the XTU service.");
        }

        /// <summary>
        /// Connect memory frequency label UI
        /// </summary>
        private void ConnectMemoryFrequencyLabel()
        {
            // Connects the read-only frequency label rather than a drop-down; no selection handler
            // or reboot marker is involved.
            bool bConnectMemoryFrequencyLabel = false;

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectMemoryFrequencyLabel",
                @"Attempting to connect the memory frequency label to the memory frequency parameter in the XTU service.");

            try
            {
                // The label is connected only when the summary exposes a system memory frequency;
                // a null Summary makes this line throw, which lands in the catch below.
                bConnectMemoryFrequencyLabel = null != m_objPerfTuneInput.ManualTune.Summary.SystemMemoryMhz;

                if (!bConnectMemoryFrequencyLabel)
                {
                    this.FrequencyGrid.Visibility = Visibility.Collapsed;
                    LoggerProxy.LogDebugMessage("MemoryPalette.ConnectMemoryFrequencyLabel",
                                                @"Failed to connect the memory frequency label to the memory frequency parameter in the XTU service.");
                    return;
                }

                // Binds FrequencyLabelValue to the system memory frequency, formatted with the MHz
                // resource format; the label lives in FrequencyGrid, which ConnectDDRMultiplier
                // can later collapse.
                m_objManualTune.ConnectMemoryFrequency(Resource.MHzFormat, m_objPerfTuneInput.ManualTune.Summary.SystemMemoryMhz, this.FrequencyLabelValue);
            }
            catch (Exception e)
            {
                // Any failure is logged and shown in a modal error dialog; the window stays open
                // and loading continues with the next connector.
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectMemoryFrequencyLabel",
                @"Successfully connected the memory frequency label to the memory frequency parameter in the XTU service.");
        }

        /// <summary>
        /// Connect Uncore multiplier UI
        /// </summary>
        private void ConnectUncoreMultiplier()
        {
            // Like every drop-down connector, starts with no reboot requirement and an unconnected
            // state, and only upgrades them once the parameter is found.
            bool bRequiresReboot = false;
            bool bConnectUncoreMultipler = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectUncoreMultiplier",
                @"Attempting to connect the Uncore multiplier drop down list to the memory multiplier parameter in the XTU service.");

            try
            {
                 // Reads the processor parameters assigned in the Loaded handler.
                 bConnectUncoreMultipler = null != m_objManualTuneInputProcessor.UncoreMultiplier;

                if (!bConnectUncoreMultipler)
                {
                    // An absent uncore multiplier removes its control from the frequency panel and
                    // skips the reboot check, the connection and the handler subscription.
                    this.FrequencyStackPanel.Children.Remove(this.UncoreMultiplerSettingCombo);
                    LoggerProxy.LogDebugMessage("MemoryPalette.ConnectUncoreMultiplier",
                                                @"Failed to connect the Uncore multiplier drop down list to the memory multiplier parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputProcessor.UncoreMultiplier);

                // The service reports whether the connection succeeded; that result then enables
                // or disables the inner drop-down, while the reboot marker computed above is
                // applied either way.
                bConnectUncoreMultipler = m_objManualTune.ConnectUncoreMultiplier(
                                                                m_objManualTuneInputProcessor.UncoreMultiplier, this.UncoreMultiplerSettingCombo.ComboBox, m_bAutoApply);

                // Subscribing after the connect call keeps selection changes made while connecting
                // away from the handler.
                this.UncoreMultiplerSettingCombo.ComboBox.SelectionChanged += this.UncoreMultiplerSettingCombo_ValueChanged;
                // IsRebootRequired on the wrapper is the value ShowRebootPanel later reads when
                // the window finishes loading.
                this.UncoreMultiplerSettingCombo.IsRebootRequired = bRequiresReboot;
                this.UncoreMultiplerSettingCombo.ComboBox.IsEnabled = bConnectUncoreMultipler;
            }
            catch (Exception e)
            {
                // Errors are logged and reported in a dialog, and the palette keeps loading the
                // remaining connectors.
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectUncoreMultiplier",
                @"Successfully connected the Uncore multiplier drop down list to the memory multiplier parameter in the XTU service.");
        }

         /// <summary>
        /// Connect DDR memory multiplier UI
        /// </summary>
        private void ConnectDDRMultiplier()
        {
            // Connects the DDR multiplier drop-down from the memory basics, following the same
            // check, reboot, connect and subscribe steps.
            bool bRequiresReboot = false;
            bool bConnectDDRMultipler = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectDDRMultiplier",
                @"Attempting to connect the DDR multiplier drop down list to the memory multiplier parameter in the XTU service.");

            try
            {
                // The basics object is checked too, so a missing MemoryBasics is treated as a
                // missing multiplier rather than throwing.
                bConnectDDRMultipler = (null != m_objManualTuneInputMemoryBasics)
                                        && (null != m_objManualTuneInputMemoryBasics.MemoryMultiplier);

                if (!bConnectDDRMultipler)
                {
                    // Without a DDR multiplier its drop-down is removed from the frequency panel.
                    this.FrequencyStackPanel.Children.Remove(this.DDRMultiplerSettingCombo);
                    // Without a DDR multiplier the frequency label's grid is also collapsed,
                    // hiding the memory frequency shown at the top.
                    this.FrequencyGrid.Visibility = Visibility.Collapsed;
                    LoggerProxy.LogDebugMessage("MemoryPalette.ConnectDDRMultiplier",
                                                @"Failed to connect the DDR multiplier drop down list to the memory multiplier parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.MemoryMultiplier);

                // The returned success enables or disables the DDR drop-down below.
                bConnectDDRMultipler = m_objManualTune.ConnectDDRMultiplier(
                            m_objManualTuneInputMemoryBasics.MemoryMultiplier, this.DDRMultiplerSettingCombo.ComboBox, m_bAutoApply);

                // The DDR handler rechecks the reboot requirement and recomputes the changes flag
                // on every selection change.
                this.DDRMultiplerSettingCombo.ComboBox.SelectionChanged += this.DDRMultiplerSettingCombo_ValueChanged;
                this.DDRMultiplerSettingCombo.IsRebootRequired = bRequiresReboot;
                this.DDRMultiplerSettingCombo.ComboBox.IsEnabled = bConnectDDRMultipler;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectDDRMultiplier",
                                        @"Successfully connected the DDR multiplier drop down list to the memory multiplier parameter in the XTU service.");
        }

        /// <summary>
        /// Connect memory frequency
        /// </summary>
        private void ConnectMemoryFrequency()
        {
            // Connects the memory frequency drop-down; this is separate from the read-only
            // frequency label connected earlier.
            bool bRequiresReboot = false;
            bool bConnectMemFrequency = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectMemoryFrequency",
                @"Attempting to connect the memory frequency drop down list to the memory frequency parameter in the XTU service.");

            try
            {
                // Same null guard as the multiplier: both the basics object and its frequency
                // value must exist before the drop-down is connected.
                bConnectMemFrequency = (null != m_objManualTuneInputMemoryBasics)
                                          && (
                                                  null != m_objManualTuneInputMemoryBasics.MemoryFrequencyMhz
                                              );

                if (!bConnectMemFrequency)
                {
                    // Removes only the drop-down; the frequency label connected earlier stays.
                    this.FrequencyStackPanel.Children.Remove(this.MemFrequencySettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnectMemoryFrequency",
                        @"Failed to connect the memory frequency drop down list to the memory frequency parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.MemoryFrequencyMhz);

                // The result enables the drop-down, while the reboot marker comes from the check
                // made before connecting.
                bConnectMemFrequency = m_objManualTune.ConnectMemoryFrequency(
                    m_objManualTuneInputMemoryBasics.MemoryFrequencyMhz, this.MemFrequencySettingCombo.ComboBox, m_bAutoApply);

                this.MemFrequencySettingCombo.ComboBox.SelectionChanged += this.MemFrequencySettingCombo_ValueChanged;
                this.MemFrequencySettingCombo.IsRebootRequired = bRequiresReboot;
                this.MemFrequencySettingCombo.ComboBox.IsEnabled = bConnectMemFrequency;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectMemoryFrequency",
                @"Successfully connected the memory frequency drop down list to the memory frequency parameter in the XTU service.");
        }

        /// <summary>
        /// Connect reference frequency
        /// </summary>
        private void ConnectReferenceFrequency()
        {
            // Connects the reference frequency drop-down from the memory basics.
            bool bRequiresReboot = false;
            bool bConnectRefFrequency = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectReferenceFrequency",
                @"Attempting to connect the reference frequency drop down list to the reference frequency parameter in the XTU service.");

            try
            {
                // Guards against a missing basics object as well as a missing reference frequency,
                // so neither case throws.
                bConnectRefFrequency = (null != m_objManualTuneInputMemoryBasics)
                                          && (
                                                  null != m_objManualTuneInputMemoryBasics.ReferenceFrequencyMhz
                                              );

                if (!bConnectRefFrequency)
                {
                    // When the service has no reference frequency, its control is taken out of the
                    // frequency panel.
                    this.FrequencyStackPanel.Children.Remove(this.MemReferenceFrequencySettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnectReferenceFrequency",
                        @"Failed to connect the reference frequency drop down list to the memory reference parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.ReferenceFrequencyMhz);

                // Success from the connection enables the reference frequency drop-down below.
                bConnectRefFrequency = m_objManualTune.ConnectReferenceFrequency(
                            m_objManualTuneInputMemoryBasics.ReferenceFrequencyMhz, this.MemReferenceFrequencySettingCombo.ComboBox, m_bAutoApply);

                this.MemReferenceFrequencySettingCombo.ComboBox.SelectionChanged += this.MemReferenceFrequencySettingCombo_ValueChanged;
                this.MemReferenceFrequencySettingCombo.IsRebootRequired = bRequiresReboot;
                this.MemReferenceFrequencySettingCombo.ComboBox.IsEnabled = bConnectRefFrequency;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectReferenceFrequency",
                                        @"Successfully connected the reference frequency drop down list to the reference frequency parameter in the XTU service.");
        }

        /// <summary>
        /// Connect memory voltage
        /// </summary>
        private void ConnectMemoryVoltage()
        {
            // Connects the memory voltage drop-down from the memory basics.
            bool bRequiresReboot = false;
            bool bConnectMemVoltage = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectMemoryVoltage",
                @"Attempting to connect the memory voltage drop down list to the memory voltage parameter in the XTU service.");

            try
            {
                // Both the basics object and its voltage value must be present.
                bConnectMemVoltage = (null != m_objManualTuneInputMemoryBasics)
                                        && (null != m_objManualTuneInputMemoryBasics.MemoryVoltage);

                if (!bConnectMemVoltage)
                {
                    // An absent voltage parameter removes the voltage control from the frequency
                    // panel.
                    this.FrequencyStackPanel.Children.Remove(this.MemVoltageSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnectMemoryVoltage",
                        @"Failed to connect the memory voltage drop down list to the memory voltage parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.MemoryVoltage);

                // The result of this call is not stored, so the combo's enabled state comes from
                // the availability check above rather than from the connection.
                m_objManualTune.ConnectMemoryVoltage(
                            m_objManualTuneInputMemoryBasics.MemoryVoltage, this.MemVoltageSettingCombo.ComboBox, m_bAutoApply);

                // After connecting, the handler is attached, so later voltage selections update
                // the reboot marker and the changes flag.
                this.MemVoltageSettingCombo.ComboBox.SelectionChanged += this.MemVoltageSettingCombo_ValueChanged;
                this.MemVoltageSettingCombo.IsRebootRequired = bRequiresReboot;
                this.MemVoltageSettingCombo.ComboBox.IsEnabled = bConnectMemVoltage;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("MemoryPalette.ConnectMemoryVoltage",
                                        @"Successfully connected the memory voltage drop down list to the memory voltage parameter in the XTU service.");
        }

        /// <summary>
        /// Connect command rate
        /// </summary>
        private void ConnectCommandRate()
        {
            // Connects the command rate drop-down to the CPC value of the timing set.
            bool bRequiresReboot = false;
            bool bConnectCommandRate = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectCommandRate",
                @"Attempting to connect the command rate drop down list to the command rate parameter in the XTU service.");

            try
            {
                // Called from ConnectMemoryTimings after m_objMemoryTimingInput is assigned;
                // before that assignment this read throws.
                bConnectCommandRate = null != m_objMemoryTimingInput.CPC;

                if (!bConnectCommandRate)
                {
                    // The command rate control lives in the frequency panel, not the timings
                    // panel, so that is the panel it is removed from.
                    this.FrequencyStackPanel.Children.Remove(this.CommandRateSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnectCommandRate",
                        @"Failed to connect the command rate drop down list to the command rate parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.CPC);

                // Connects the timing set's CPC value to the command rate drop-down; the return
                // value is not stored.
                m_objManualTune.ConnectCommandRate(
                                                m_objMemoryTimingInput.CPC, this.CommandRateSettingCombo.ComboBox, m_bAutoApply);

                // The command rate handler asks the service about CPC each time a new rate is
                // selected.
                this.CommandRateSettingCombo.ComboBox.SelectionChanged += this.CommandRateSettingCombo_ValueChanged;
                this.CommandRateSettingCombo.IsRebootRequired = bRequiresReboot;
                // The enabled state follows the availability check, as with voltage.
                this.CommandRateSettingCombo.ComboBox.IsEnabled = bConnectCommandRate;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }
            LoggerProxy.LogDebugMessage(
                    "MemoryPalette.ConnectCommandRate",
                    @"Successfully connected the command rate drop down list to the command rate parameter in the XTU service.");
        }

        /// <summary>
        /// Setup all memory timing UI components (tCL, tRCD, tRP, etc.)
        /// </summary>
        /// <returns>True for successfully added memory timing UI objects, false otherwise.</returns>
        private bool ConnectMemoryTimings()
        {
            // Returns false only when the service has no timing set; once the set exists it
            // returns true even if some timing controls were removed or failed to connect.
            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectMemoryTimings",
                @"Attempting to connect the memory timing UI components to the memory timing parameters in the XTU service.");
            // Make sure memory has timings
            if ((null == m_objManualTuneInput.MemoryTiming) ||
                    (null == m_objManualTuneInput.MemoryTiming.SystemMemoryTiming))
            {
                // This early return leaves m_objMemoryTimingInput null, so no timing connector
                // runs and the reset and change tracking skip all work.
                LoggerProxy.LogDebugMessage(
                    "MemoryPalette.ConnectMemoryTimings",
                    @"Failed to connect to the memory timing UI components to the memory timing parameters in the XTU service.");
                return false;
            }

            try
            {
                // Assigned before any connector because each of them reads this field.
                m_objMemoryTimingInput = m_objManualTuneInput.MemoryTiming.SystemMemoryTiming;

                // Command rate is connected first; it uses the same timing set although its
                // control sits in the frequency panel.
                this.ConnectCommandRate();

                // Add UI components for tCL
                this.ConnecttCL();

                // Add UI components for tRCD
                this.ConnecttRCD();

                // Add UI components for tRP
                this.ConnecttRP();

                // Add UI components for tRAS
                this.ConnecttRAS();

                // Add UI components for tRFC
                this.ConnecttRFC();

                // Add UI components for tRRD
                this.ConnecttRRD();

                // Add UI components for tWR
                this.ConnecttWR();

                // Add UI components for tWTR
                this.ConnecttWTR();

                // Add UI components for tRTP
                this.ConnecttRTP();

                // Add UI components for tRD
                this.ConnecttRD();

                // Add UI components for tFAW
                this.ConnecttFAW();

                // Add UI components for tRC
                this.ConnecttRC();
            }
            catch (Exception e)
            {
                // Reached only by exceptions not caught inside a connector; unlike a single
                // connector failure, this closes the whole window after reporting it.
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
                this.Close();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectMemoryTimings",
                @"Successfully connected the memory timing UI components to the memory timing parameters in the XTU service.");

            // Also reached after the catch above, so true does not mean every timing was
            // connected.
            return true;
        }

        /// <summary>
        /// Connect tCL
        /// </summary>
        private void ConnecttCL()
        {
            // Connects the tCL timing drop-down, the first of the twelve controls in the timings
            // panel.
            bool bRequiresReboot = false;
            bool bConnectTCL = false;
            
            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttCL",
                @"Attempting to connect the tCL memory timing drop down list to the tCL memory timing in the XTU service.");
            try
            {
                // A null tCL means the service does not expose it.
                bConnectTCL = null != m_objMemoryTimingInput.tCL;

                if (!bConnectTCL)
                {
                    // The control is removed from the timings panel, and the wrap panel closes the
                    // gap left behind.
                    this.TimingsPanel.Children.Remove(this.tCLSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttCL",
                        @"Failed to connect the tCL memory timing drop down list to the tCL memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tCL);

                // The result of ConnecttCL becomes the inner drop-down's enabled state.
                bConnectTCL = m_objManualTune.ConnecttCL(
                                                m_objMemoryTimingInput.tCL, this.tCLSettingCombo.ComboBox, m_bAutoApply);

                // The tCL handler asks the service again whether a reboot is needed each time a
                // new value is picked.
                this.tCLSettingCombo.ComboBox.SelectionChanged += this.tCLSettingCombo_ValueChanged;
                this.tCLSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tCLSettingCombo.ComboBox.IsEnabled = bConnectTCL;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttCL",
                @"Successfully connected the tCL memory timing drop down list to the tCL memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRCD
        /// </summary>
        private void ConnecttRCD()
        {
            // Connects the tRCD drop-down with the same check, reboot, connect and subscribe steps
            // as tCL.
            bool bConnecttRCD = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRCD",
                @"Attempting to connect the tRCD memory timing drop down list to the tRCD memory timing in the XTU service.");

            try
            {
                // Reads tRCD from the timing set assigned by ConnectMemoryTimings.
                bConnecttRCD = null != m_objMemoryTimingInput.tRCD;

                if (!bConnecttRCD)
                {
                    // Missing tRCD removes its control from the timings panel.
                    this.TimingsPanel.Children.Remove(this.tRCDSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRCD",
                        @"Failed to connect the tRCD memory timing drop down list to the tRCD memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRCD);

                // Success from the service decides whether the tRCD drop-down is enabled.
                bConnecttRCD = m_objManualTune.ConnecttRCD(
                                                m_objMemoryTimingInput.tRCD, this.tRCDSettingCombo.ComboBox, m_bAutoApply);

                this.tRCDSettingCombo.ComboBox.SelectionChanged += this.tRCDSettingCombo_ValueChanged;
                this.tRCDSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tRCDSettingCombo.ComboBox.IsEnabled = bConnecttRCD;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRCD",
                @"Successfully connected the tRCD memory timing drop down list to the tRCD memory timing in the XTU service.");
        }

        /// <summary>
        /// Connects the tRP drop-down, following the same check, remove-or-connect and subscribe
        /// steps as the other timing connectors.
        /// </summary>
        private void ConnecttRP()
        {
            bool bConnecttRP = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRP",
                @"Attempting to connect the tRP memory timing drop down list to the tRP memory timing in the XTU service.");

            try
            {
                // A null tRP makes the method remove its control and return early.
                bConnecttRP = null != m_objMemoryTimingInput.tRP;

                if (!bConnecttRP)
                {
                    this.TimingsPanel.Children.Remove(this.tRPSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRP",
                        @"Failed to connect the tRP memory timing drop down list to the tRP memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRP);

                // The returned success decides whether the tRP drop-down can be used.
                bConnecttRP = m_objManualTune.ConnecttRP(
                                                m_objMemoryTimingInput.tRP, this.tRPSettingCombo.ComboBox, m_bAutoApply);

                this.tRPSettingCombo.ComboBox.SelectionChanged += this.tRPSettingCombo_ValueChanged;
                this.tRPSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tRPSettingCombo.ComboBox.IsEnabled = bConnecttRP;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRP",
                @"Successfully connected the tRP memory timing drop down list to the tRP memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRAS
        /// </summary>
        private void ConnecttRAS()
        {
            // Connects the tRAS drop-down to the timing set.
            bool bConnecttRAS = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRAS",
                @"Attempting to connect the tRAS memory timing drop down list to the tRAS memory timing in the XTU service.");

            try
            {
                // The tRAS control is backed by the service's tRASmin value, the same pairing used
                // by reset, change tracking and its handler.
                bConnecttRAS = null != m_objMemoryTimingInput.tRASmin;

                if (!bConnecttRAS)
                {
                    this.TimingsPanel.Children.Remove(this.tRASSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRAS",
                        @"Failed to connect the tRAS memory timing drop down list to the tRAS memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRASmin);

                // Connects tRASmin to the tRAS drop-down; success enables it.
                bConnecttRAS = m_objManualTune.ConnecttRAS(
                                                m_objMemoryTimingInput.tRASmin, this.tRASSettingCombo.ComboBox, m_bAutoApply);

                this.tRASSettingCombo.ComboBox.SelectionChanged += this.tRASSettingCombo_ValueChanged;
                this.tRASSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tRASSettingCombo.ComboBox.IsEnabled = bConnecttRAS;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRAS",
                @"Successfully connected the tRAS memory timing drop down list to the tRAS memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRFC
        /// </summary>
        private void ConnecttRFC()
        {
            // Connects the RFC drop-down to the tRFC value.
            bool bConnecttRFC = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRFC",
                @"Attempting to connect the tRFC memory timing drop down list to the tRFC memory timing in the XTU service.");

            try
            {
                // The RFC control is paired with tRFC.
                bConnecttRFC = null != m_objMemoryTimingInput.tRFC;

                if (!bConnecttRFC)
                {
                    // Missing tRFC removes RFCSettingCombo from the timings panel.
                    this.TimingsPanel.Children.Remove(this.RFCSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRFC",
                        @"Failed to connect the tRFC memory timing drop down list to the tRFC memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRFC);

                // ConnecttRFC's result becomes the RFC drop-down's enabled state.
                bConnecttRFC = m_objManualTune.ConnecttRFC(
                                                m_objMemoryTimingInput.tRFC, this.RFCSettingCombo.ComboBox, m_bAutoApply);

                this.RFCSettingCombo.ComboBox.SelectionChanged += this.RFCSettingCombo_ValueChanged;
                this.RFCSettingCombo.IsRebootRequired = bRequiresReboot;
                this.RFCSettingCombo.ComboBox.IsEnabled = bConnecttRFC;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRFC",
                @"Successfully connected the tRFC memory timing drop down list to the tRFC memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRRD
        /// </summary>
        private void ConnecttRRD()
        {
            // Connects the RRD drop-down to tRRD.
            bool bConnecttRRD = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectRRD",
                @"Attempting to connect the RRD memory timing drop down list to the RRD memory timing in the XTU service.");

            try
            {
                // RRDSettingCombo pairs with tRRD.
                bConnecttRRD = null != m_objMemoryTimingInput.tRRD;

                if (!bConnecttRRD)
                {
                    this.TimingsPanel.Children.Remove(this.RRDSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRRD",
                        @"Failed to connect the RRD memory timing drop down list to the RRD memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRRD);

                // The manual-tune method is ConnectRRD, without the t prefix used by most other
                // timing methods.
                bConnecttRRD = m_objManualTune.ConnectRRD(
                                                m_objMemoryTimingInput.tRRD, this.RRDSettingCombo.ComboBox, m_bAutoApply);

                this.RRDSettingCombo.ComboBox.SelectionChanged += this.RRDSettingCombo_ValueChanged;
                this.RRDSettingCombo.IsRebootRequired = bRequiresReboot;
                this.RRDSettingCombo.ComboBox.IsEnabled = bConnecttRRD;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRRD",
                @"Successfully connected the RRD memory timing drop down list to the RRD memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tWR
        /// </summary>
        private void ConnecttWR()
        {
            // Connects the tWR drop-down.
            bool bConnecttWR = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectWR",
                @"Attempting to connect the WR memory timing drop down list to the WR memory timing in the XTU service.");

            try
            {
                // Reads tWR from the timing set.
                bConnecttWR = null != m_objMemoryTimingInput.tWR;

                if (!bConnecttWR)
                {
                    this.TimingsPanel.Children.Remove(this.tWRSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttWR",
                        @"Failed to connect the WR memory timing drop down list to the WR memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tWR);

                // The manual-tune method here is ConnectWR, without the t prefix.
                bConnecttWR = m_objManualTune.ConnectWR(
                                                m_objMemoryTimingInput.tWR, this.tWRSettingCombo.ComboBox, m_bAutoApply);

                this.tWRSettingCombo.ComboBox.SelectionChanged += this.tWRSettingCombo_ValueChanged;
                this.tWRSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tWRSettingCombo.ComboBox.IsEnabled = bConnecttWR;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttWR",
                @"Successfully connected the WR memory timing drop down list to the WR memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tWTR
        /// </summary>
        private void ConnecttWTR()
        {
            // Connects the tWTR drop-down.
            bool bConnecttWTR = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectWTR",
                @"Attempting to connect the WTR memory timing drop down list to the WTR memory timing in the XTU service.");

            try
            {
                // Reads tWTR from the timing set.
                bConnecttWTR = null != m_objMemoryTimingInput.tWTR;

                if (!bConnecttWTR)
                {
                    this.TimingsPanel.Children.Remove(this.tWTRSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttWTR",
                        @"Failed to connect the WTR memory timing drop down list to the WTR memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tWTR);

                // The manual-tune method here is ConnectWTR, without the t prefix.
                bConnecttWTR = m_objManualTune.ConnectWTR(
                        m_objMemoryTimingInput.tWTR, this.tWTRSettingCombo.ComboBox, m_bAutoApply);

                this.tWTRSettingCombo.ComboBox.SelectionChanged += this.tWTRSettingCombo_ValueChanged;
                this.tWTRSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tWTRSettingCombo.ComboBox.IsEnabled = bConnecttWTR;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttWTR",
                @"Successfully connected the WTR memory timing drop down list to the WTR memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRTP
        /// </summary>
        private void ConnecttRTP()
        {
            // Connects the tRTP drop-down.
            bool bConnecttRTP = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectRTP",
                @"Attempting to connect the RTP memory timing drop down list to the RTP memory timing in the XTU service.");

            try
            {
                // Reads tRTP from the timing set.
                bConnecttRTP = null != m_objMemoryTimingInput.tRTP;

                if (!bConnecttRTP)
                {
                    this.TimingsPanel.Children.Remove(this.tRTPSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRTP",
                        @"Failed to connect the RTP memory timing drop down list to the RTP memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRTP);

                // Connects tRTP with ConnecttRTP; success enables the drop-down.
                bConnecttRTP = m_objManualTune.ConnecttRTP(
                                                m_objMemoryTimingInput.tRTP, this.tRTPSettingCombo.ComboBox, m_bAutoApply);

                this.tRTPSettingCombo.ComboBox.SelectionChanged += this.tRTPSettingCombo_ValueChanged;
                this.tRTPSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tRTPSettingCombo.ComboBox.IsEnabled = bConnecttRTP;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRTP",
                @"Successfully connected the RTP memory timing drop down list to the RTP memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRD
        /// </summary>
        private void ConnecttRD()
        {
            // Connects the tRD drop-down.
            bool bConnecttRD = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnectRD",
                @"Attempting to connect the RD memory timing drop down list to the RD memory timing in the XTU service.");

            try
            {
                // The tRD control is backed by the timing set's Static_tRD value, here and in
                // reset, change tracking and its handler.
                bConnecttRD = null != m_objMemoryTimingInput.Static_tRD;

                if (!bConnecttRD)
                {
                    this.TimingsPanel.Children.Remove(this.tRDSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRD",
                        @"Failed to connect the RD memory timing drop down list to the RD memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.Static_tRD);

                // Connects Static_tRD to the tRD drop-down; the result enables it.
                bConnecttRD = m_objManualTune.ConnecttRD(
                                                m_objMemoryTimingInput.Static_tRD, this.tRDSettingCombo.ComboBox, m_bAutoApply);

                this.tRDSettingCombo.ComboBox.SelectionChanged += this.tRDSettingCombo_ValueChanged;
                this.tRDSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tRDSettingCombo.ComboBox.IsEnabled = bConnecttRD;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRD",
                @"Successfully connected the RD memory timing drop down list to the RD memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tFAW
        /// </summary>
        private void ConnecttFAW()
        {
            // Connects the tFAW drop-down.
            bool bConnecttFAW = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttFAW",
                @"Attempting to connect the FAW memory timing drop down list to the FAW memory timing in the XTU service.");

            try
            {
                // Reads tFAW from the timing set.
                bConnecttFAW = null != m_objMemoryTimingInput.tFAW;

                if (!bConnecttFAW)
                {
                    this.TimingsPanel.Children.Remove(this.tFAWSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttFAW",
                        @"Failed to connect the FAW memory timing drop down list to the FAW memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tFAW);

                // Connects tFAW to its drop-down; the result enables it.
                bConnecttFAW = m_objManualTune.ConnecttFAW(
                        m_objMemoryTimingInput.tFAW, this.tFAWSettingCombo.ComboBox, m_bAutoApply);

                this.tFAWSettingCombo.ComboBox.SelectionChanged += this.tFAWSettingCombo_ValueChanged;
                this.tFAWSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tFAWSettingCombo.ComboBox.IsEnabled = bConnecttFAW;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttFAW",
                @"Successfully connected the FAW memory timing drop down list to the tFAW memory timing in the XTU service.");
        }

        /// <summary>
        /// Connect tRC
        /// </summary>
        private void ConnecttRC()
        {
            // Connects the tRC drop-down, the last timing connector called by
            // ConnectMemoryTimings.
            bool bConnectTRC = false;
            bool bRequiresReboot = false;

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRC",
                @"Attempting to connect the RC memory timing drop down list to the RC memory timing in the XTU service.");

            try
            {
                // Reads tRC from the timing set.
                bConnectTRC = null != m_objMemoryTimingInput.tRC;

                if (!bConnectTRC)
                {
                    this.TimingsPanel.Children.Remove(this.tRCSettingCombo);
                    LoggerProxy.LogDebugMessage(
                        "MemoryPalette.ConnecttRC",
                        @"Failed to connect the RC memory timing drop down list to the RC memory timing parameter in the XTU service.");
                    return;
                }

                // Check for reboot
                bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRC);

                // Connects tRC to its drop-down; the result enables it.
                bConnectTRC = m_objManualTune.ConnecttRC(
                        m_objMemoryTimingInput.tRC, this.tRCSettingCombo.ComboBox, m_bAutoApply);

                this.tRCSettingCombo.ComboBox.SelectionChanged += this.tRCSettingCombo_ValueChanged;
                this.tRCSettingCombo.IsRebootRequired = bRequiresReboot;
                this.tRCSettingCombo.ComboBox.IsEnabled = bConnectTRC;
            }
            catch (Exception e)
            {
                LoggerProxy.LogException(Resource.Error, e);
                ErrorWindow objErrorWindow = new ErrorWindow(Resource.ErrorManualMemoryConnection, e);
                objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage(
                "MemoryPalette.ConnecttRC",
                @"Successfully connected the RC memory timing drop down list to the RC memory timing in the XTU service.");
        }
        #endregion
        /// <summary>
        /// Update the changes flag
        /// </summary>
        private void UpdateChangesFlag()
        {
            // Starts false, and each comparison ORs into it, so one changed control is enough. If
            // only tCL differs, every other IsChanged returns false and tCL's returns true, so the
            // result is true.
            bool bChangesMade = false;

            // Without memory basics or the timing set there is nothing to compare, so the flag is
            // forced to false and apply calls do nothing.
            if (null == m_objManualTuneInputMemoryBasics)
            {
                m_bChangesMade = bChangesMade;
                return;
            }

            if (null == m_objMemoryTimingInput)
            {
                m_bChangesMade = bChangesMade;
                return;
            }
            else
            {
                // The non-short-circuit |= evaluates every comparison even after one has returned
                // true; the pairs match the ones in ResetPaletteValues.
                bChangesMade |= this.IsChanged(this.UncoreMultiplerSettingCombo, this.m_objManualTuneInputProcessor.UncoreMultiplier);
                if (this.IsXmpSupportEnabled)
                {
                    bChangesMade |= this.IsChanged(this.XmpProfileSettingCombo, this.m_objManualTuneInput.XmpSupport.SelectedProfile);
                }
                bChangesMade |= this.IsChanged(this.DDRMultiplerSettingCombo, m_objManualTuneInputMemoryBasics.MemoryMultiplier);
                bChangesMade |= this.IsChanged(this.MemFrequencySettingCombo, m_objManualTuneInputMemoryBasics.MemoryFrequencyMhz);
                bChangesMade |= this.IsChanged(this.MemReferenceFrequencySettingCombo, m_objManualTuneInputMemoryBasics.ReferenceFrequencyMhz);
                bChangesMade |= this.IsChanged(this.MemVoltageSettingCombo, m_objManualTuneInputMemoryBasics.MemoryVoltage);
                bChangesMade |= this.IsChanged(this.CommandRateSettingCombo, m_objMemoryTimingInput.CPC);
                bChangesMade |= this.IsChanged(this.tCLSettingCombo, m_objMemoryTimingInput.tCL);
                bChangesMade |= this.IsChanged(this.tRCDSettingCombo, m_objMemoryTimingInput.tRCD);
                bChangesMade |= this.IsChanged(this.tRPSettingCombo, m_objMemoryTimingInput.tRP);
                bChangesMade |= this.IsChanged(this.tRASSettingCombo, m_objMemoryTimingInput.tRASmin);
                bChangesMade |= this.IsChanged(this.RFCSettingCombo, m_objMemoryTimingInput.tRFC);
                bChangesMade |= this.IsChanged(this.RRDSettingCombo, m_objMemoryTimingInput.tRRD);
                bChangesMade |= this.IsChanged(this.tWRSettingCombo, m_objMemoryTimingInput.tWR);
                bChangesMade |= this.IsChanged(this.tWTRSettingCombo, m_objMemoryTimingInput.tWTR);
                bChangesMade |= this.IsChanged(this.tRTPSettingCombo, m_objMemoryTimingInput.tRTP);
                bChangesMade |= this.IsChanged(this.tRDSettingCombo, m_objMemoryTimingInput.Static_tRD);
                bChangesMade |= this.IsChanged(this.tFAWSettingCombo, m_objMemoryTimingInput.tFAW);
                bChangesMade |= this.IsChanged(this.tRCSettingCombo, m_objMemoryTimingInput.tRC);
            }

            // Written once at the end, so readers of m_bChangesMade see only the complete result.
            m_bChangesMade = bChangesMade;
        }

        #region Memory Timing Event Handlers

        /// <summary>
        /// tCL changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tCLSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Asks the service again whether tCL now needs a reboot instead of reusing the answer
            // from loading, so the marker follows the current selection.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tCL);

            // The per-control marker can go true or false with each new selection.
            this.tCLSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                // The palette-wide flag is only ever raised here, never lowered; once any change
                // needing a reboot is made it stays set until the next load clears it, and reset
                // does not clear it.
                this.m_bRebootRequired = true;
            }

            // Recomputes the changes flag, which decides whether ApplyMemoryValues does anything.
            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRCD changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tRCDSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Same steps for tRCD: recheck the reboot need, update the marker, raise the palette
            // flag if needed, then refresh the changes flag.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRCD);

            this.tRCDSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRP changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tRPSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tRP handler; the reboot need is asked for the tRP parameter itself.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRP);

            this.tRPSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRAS changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tRASSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tRAS handler; the reboot check uses tRASmin, the value this control was connected
            // to.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRASmin);

            this.tRASSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRFC changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void RFCSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // RFC handler; the reboot check uses tRFC.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRFC);

            this.RFCSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// RRD changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void RRDSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // RRD handler; the reboot check uses tRRD.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRRD);

            this.RRDSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tWR changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tWRSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tWR handler; the marker and the palette flag follow the service's answer for tWR.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tWR);

            this.tWRSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tWTR changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tWTRSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tWTR handler; the marker and the palette flag follow the service's answer for tWTR.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tWTR);

            this.tWTRSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRTP changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tRTPSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tRTP handler; the marker and the palette flag follow the service's answer for tRTP.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRTP);

            this.tRTPSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRD changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tRDSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tRD handler; the reboot check uses Static_tRD.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.Static_tRD);

            this.tRDSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tFAW changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tFAWSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tFAW handler; same recheck and change-flag refresh as the other timings.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tFAW);

            this.tFAWSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// tRC changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void tRCSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // tRC handler; same recheck and change-flag refresh as the other timings.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.tRC);

            this.tRCSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        #endregion

        #region Frequency Event Handlers

        /// <summary>
        /// Uncore multiplier setting changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void UncoreMultiplerSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Uncore handler; reads the processor field, which is set before the combo is
            // connected, so it is available by the time a selection can change.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputProcessor.UncoreMultiplier);

            this.UncoreMultiplerSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }


        /// <summary>
        /// DDR multiplier setting changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void DDRMultiplerSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // DDR handler; rechecks the memory multiplier's reboot need.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.MemoryMultiplier);

            this.DDRMultiplerSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

         /// <summary>
        /// Memory frequency setting changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void MemFrequencySettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Memory frequency handler; rechecks the reboot need of the memory frequency
            // parameter.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.MemoryFrequencyMhz);

            this.MemFrequencySettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// Reference frequency setting changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void MemReferenceFrequencySettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Reference frequency handler; rechecks the reboot need of the reference frequency
            // parameter.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.ReferenceFrequencyMhz);

            this.MemReferenceFrequencySettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// Memory voltage changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void MemVoltageSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Voltage handler; rechecks the reboot need of the memory voltage parameter.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objManualTuneInputMemoryBasics.MemoryVoltage);

            this.MemVoltageSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// Command Rate changed
        /// </summary>
        /// <param name="objSender">Sender event</param>
        /// <param name="objEventArgs">Router events for value change</param>
        private void CommandRateSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Command rate handler; the reboot check uses CPC from the timing set.
            bool bRequiresReboot = m_objManualTuneInput.RequiresReboot(m_objMemoryTimingInput.CPC);

            this.CommandRateSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            this.UpdateChangesFlag();
        }

        /// <summary>
        /// Runs for every XMP selection change, including the forced first-profile selection made
        /// during reset.
        /// </summary>
        private void XmpProfileSettingCombo_ValueChanged(object objSender, SelectionChangedEventArgs objEventArgs)
        {
            // Any XMP profile change is treated as needing a reboot without asking the service, so
            // the marker and the palette flag always go true.
            bool bRequiresReboot = true;

            this.XmpProfileSettingCombo.IsRebootRequired = bRequiresReboot;

            if (bRequiresReboot)
            {
                this.m_bRebootRequired = true;
            }

            // The changes flag is still recomputed, so switching back to the original profile can
            // clear it while the reboot flag stays raised.
            this.UpdateChangesFlag();
        }

        /// <summary>
        /// Show reboot panel
        /// </summary>
        private void ShowRebootPanel()
        {
            // ORs every control's reboot marker, including the XMP and command rate controls;
            // removed controls are still read through their fields and contribute whatever their
            // marker holds.
            bool bShowReboot =
                this.tCLSettingCombo.IsRebootRequired
                || this.tRPSettingCombo.IsRebootRequired
                || this.tRCDSettingCombo.IsRebootRequired
                || this.tRASSettingCombo.IsRebootRequired
                || this.RFCSettingCombo.IsRebootRequired
                || this.RRDSettingCombo.IsRebootRequired
                || this.tWTRSettingCombo.IsRebootRequired
                || this.tWRSettingCombo.IsRebootRequired
                || this.tRTPSettingCombo.IsRebootRequired
                || this.tRDSettingCombo.IsRebootRequired
                || this.tFAWSettingCombo.IsRebootRequired
                || this.tRCSettingCombo.IsRebootRequired
                || this.UncoreMultiplerSettingCombo.IsRebootRequired
                || this.DDRMultiplerSettingCombo.IsRebootRequired
                || this.MemFrequencySettingCombo.IsRebootRequired
                || this.MemReferenceFrequencySettingCombo.IsRebootRequired
                || this.MemVoltageSettingCombo.IsRebootRequired
                || this.CommandRateSettingCombo.IsRebootRequired
                || this.XmpProfileSettingCombo.IsRebootRequired
                ;
            
            // The panel is only ever made visible, never hidden, and this method runs only from
            // the Loaded handler, so markers raised later by value-changed handlers do not show
            // it.
            if (bShowReboot)
            {
                this.rebootPanel.Visibility = Visibility.Visible;
            }
        }

        #endregion
    }
}
