/*
 * Builds a cooling panel that turns the fan controllers reported by the PerfTune client's manual
 * thermals plugin into sliders, and applies slider and mode changes to that plugin. On load,
 * OnWindowLoaded subscribes to dirty-flag changes and runs that handler once for the current
 * flags. It then calls ConnectManualCooling, which has ConnectDutyCycle create sliders per
 * controller, stores them in m_Fans and shows them in x_ManualFans. Radio-button handlers set the
 * thermal mode, and slider changes reach the plugin through OnApply, ApplySingleValue and
 * AsynchronousApply on worker threads. m_bPaletteDisabled, set from the dirty flags, stops every
 * path from calling ApplyManualTune and CommitManualTune.
 */
namespace Intel.SELRITIA.Windows
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Threading;

	using Intel.PerfTune.Client;
	using Intel.SELRITIA.Logging;
	using Intel.SELRITIA.CustomControls;
	using Intel.SELRITIA.Sensors;
	using Intel.SELRITIA.Delegation;
	using Intel.PerfTune.Public;
    using Intel.SELRITIA;

	/// <summary>
	/// Interaction logic for CoolingPalette.xaml
	/// </summary>

    public partial class CoolingPalette : Palette , IDisposable
    {
        #region data members
        /// <summary>
        /// Sliders keyed by their Name; SortedList keeps them in name order, which is the order
        /// they are shown and logged, and its Add throws on a repeated name, so it must be cleared
        /// before sliders are connected again.
        /// </summary>
        private SortedList m_Fans = null;
		/// <summary>
		/// Wraps ManualTune_OnDirtyFlagsChanged together with this palette; its OnEventFired is
		/// what gets attached to the plugin's OnDirtyFlagsChanged event.
		/// </summary>
		private WpfContextSwitcher<IManualTuneInput, DirtyFlags> m_DirtyFlagContextSwitcher;
        /// <summary>
        /// True while the dirty flags include IncompatibleModeChanged; while set, mode and slider
        /// values still reach the plugin objects but ApplyManualTune and CommitManualTune are
        /// skipped.
        /// </summary>
        private bool m_bPaletteDisabled = false;
        #endregion data members

        #region constructor, destructor and initialization
        public CoolingPalette(PerfTuneClient objClient, double dX, double dY) : base(objClient, "CoolingPalette", "About_cooling.htm", dX, dY)
        {
			this.InitializeComponent();
            m_Fans = new SortedList();
            // Sliders are connected with this false, so ConnectManualDuty receives false for every
            // fan.
            m_bAutoApply = false;
            m_bChangesMade = false;
            m_bRebootRequired = false;
        }
        #endregion constructor, destructor and initialization

        #region public methods
        public void ApplyAllValues()
        {
			Thread ApplyThread;

            // Nothing is applied or logged unless a change was recorded, for example by
            // OnRestoreDefaults actually moving a slider or the mode.
            if (!m_bChangesMade)
            {
                return;
            }
            LogFeatureUsage("SELRITIA." + m_strPaletteName + ".ApplyValues");
			
			try
			{
				// The plugin's cooling apply runs on a background thread so the UI thread is not
				// held, and that thread does not keep the process alive on exit.
				ApplyThread = new Thread(m_objManualTune.ApplyCoolingPaletteValues);
				ApplyThread.IsBackground = true;
				ApplyThread.Start();

                // Runs right after Start on the calling thread, so it logs the slider values as
                // they are now, not after the apply has finished.
                LogInformativeMessage();
			}
			catch (Exception objException)
			{
				LoggerProxy.LogException(Resource.Error, objException);
			}
        }

		// This handler resets the fan sliders to their default values and lets the system manage the fans.
		private void OnRestoreDefaults(object objSender, RoutedEventArgs objEventArgs)
		{
            // Starts false and becomes true only if some slider or the mode radio button actually
            // differed from its default.
            m_bChangesMade = false;

            // Reset all of the fan sliders
            foreach (CoolingSlider objSlider in m_Fans.GetValueList())
            {
                if (objSlider.Value != objSlider.DefaultValue)
                {
                    objSlider.Value = objSlider.DefaultValue;
                    m_bChangesMade = true;
                }
            }

            // Let the system manage fans
            if (this.LetSystemManageFansRadioButton.IsChecked == false)
            {
                // Checking this button raises its Checked event, so OnAutoCoolingSelected switches
                // the plugin to Auto and applies it unless the palette is disabled.
                this.LetSystemManageFansRadioButton.IsChecked = true;
                m_bChangesMade = true;
            }

            ResetSettingsEventHandler(objSender, objEventArgs);
		}

		/// <summary>
		/// The generic/base Palette is defining this virtual method so we can
		/// specialize it for the cooing palette.  It is used by external callers
		/// to reset the CoolingPalette to its backing store, (other values that
		/// were not changed in the CoolingPalette will be reset to their default
		/// values.)
		/// </summary>
		public override void ResetPaletteValues()
		{
			// Cleared first because ConnectManualCooling adds every slider again with
			// SortedList.Add, which would throw on names already present.
			this.m_Fans.Clear();
			// Existing bindings are dropped so that the plugin bindings are rebuilt for the new
			// sliders created next.
			this.m_objManualTune.DisconnectCooling();
			this.ConnectManualCooling();

			// ConnectManualCooling has already checked the matching radio button; this sets the
			// new sliders' Mode to match the plugin's current thermal mode.
			if (this.m_objPerfTuneClient.PerfTune.ManualTune.Thermals.Mode.Value == ThermalControlMode.Manual)
			{
                this.UpdatePaletteState(CoolingSlider.CoolingMode.Manual);
			}
			else
			{
                this.UpdatePaletteState(CoolingSlider.CoolingMode.Auto);
			}
		}

        /// <summary>
        /// Method for unbinding thermal IDD events.
        /// </summary>
        public void Dispose()
        {
            // Detaches the dirty-flag handler attached in OnWindowLoaded.
            if (this.m_DirtyFlagContextSwitcher != null)
            {
                this.m_objPerfTuneClient.PerfTune.ManualTune.OnDirtyFlagsChanged -= this.m_DirtyFlagContextSwitcher.OnEventFired;
                this.m_DirtyFlagContextSwitcher = null;
            }
            // Releases the cooling bindings made through ConnectManualDuty.
            this.m_objManualTune.DisconnectCooling();
            GC.SuppressFinalize(this);
        }

        #endregion public methods

        #region protected methods
        // Log a informative messsage that a value has been changed. This will be written to the customer info log. 
        protected override void LogInformativeMessage()
        {
            // SortedList enumeration yields entries in key order, so one name/value entry per
            // slider is logged, in name order.
            IDictionaryEnumerator ienum = m_Fans.GetEnumerator();
            while (ienum.MoveNext())
            {
                LoggerProxy.LogInfoMessage(((CoolingSlider)ienum.Value).Name,((CoolingSlider)ienum.Value).Value.ToString());
            }
        }

        #endregion protected methods

        #region private methods

		private void OnWindowLoaded(object objSender, RoutedEventArgs objEventArgs)
		{
            // Feature usage is recorded only the first time the palette loads with this flag still
            // false.
            if (!m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA." + m_strPaletteName);
                m_bWindowLoadedLogged = true; 
            }
			// check that we could connect to the manual tune plugin:
			if ((m_objPerfTuneClient == null) ||
                (m_objPerfTuneClient.PerfTune == null) ||
				(m_objPerfTuneClient.PerfTune.ManualTune == null))
			{
                // Without a ManualTune plugin, the palette stays open but nothing is subscribed or
                // connected, and the change and reboot flags are cleared.
                LoggerProxy.LogInfoMessage(Resource.Manual_Tune_Cooling, Resource.ErrorManualTuneCoolingConnection);
                m_bChangesMade = false;
                m_bRebootRequired = false;
				return;
			}


			this.m_DirtyFlagContextSwitcher = new WpfContextSwitcher<IManualTuneInput, DirtyFlags>(this, this.ManualTune_OnDirtyFlagsChanged);

			this.m_objPerfTuneClient.PerfTune.ManualTune.OnDirtyFlagsChanged += this.m_DirtyFlagContextSwitcher.OnEventFired;
			// Called directly with the current flags so the enable state is correct before any
			// event arrives; this sets m_bPaletteDisabled before ConnectManualCooling checks a
			// radio button whose Checked handler may apply.
			this.ManualTune_OnDirtyFlagsChanged(this.m_objPerfTuneClient.PerfTune.ManualTune, this.m_objPerfTuneClient.PerfTune.ManualTune.DirtyFlags);

			// ConnectManualCooling logs failures from inside its own try, so this catch sees only
			// exceptions that escape it; it shows an error dialog and closes the palette.
			try
			{
				// check that the thermals plugin is available
                if (m_objPerfTuneClient.PerfTune.ManualTune.Thermals != null)
				{
					// connect to manual cooling:
					ConnectManualCooling();
				}
			}
			catch (Exception objException)
			{
                LoggerProxy.LogException(Resource.Error, objException);
                ErrorWindow errorDialog = new ErrorWindow(Resource.ErrorManualCoolingAndThermalsConnection, objException);
                errorDialog.ShowDialog();

                Close();
            }


            // Cleared after connecting so the palette opens with no pending changes or reboot
            // request, whatever the connection steps set.
            m_bChangesMade = false;
            m_bRebootRequired = false;
			
		}


		/// <summary>
		/// Acquire a list of duty cycle controller from the manual thermals plugin.
		/// For each controller in the list, acquire the list of fans that the controller 
		/// controls.  For each fan, connect a slider that will read and affect the duty cycle.
		/// </summary>
		private void ConnectManualCooling()
		{
			IList<IManualTuneThermalsInputManualDutyCycleFanController> objControllerList;

			if ((this.m_objPerfTuneClient.PerfTune == null) || 
				(this.m_objPerfTuneClient.PerfTune.ManualTune == null) ||
                (this.m_objPerfTuneClient.PerfTune.ManualTune.Thermals == null))
			{
				// Thrown to the caller: OnWindowLoaded shows it in an error dialog, and
				// ResetPaletteValues does not catch it.
				throw new Exception("Hardware does not support manual cooling.");
			}

			try
			{

                objControllerList = this.m_objPerfTuneClient.PerfTune.ManualTune.Thermals.ManualThermalControl.FanControllers;

				// An empty controller list counts as a failure and is only logged by the catch
				// below; x_ManualFans has not been cleared yet, so its current children stay.
				if (objControllerList.Count < 1)
				{
					throw new Exception("objControllerList is empty");
				}

				// Cleared before the controllers fill m_Fans; the panel is then refilled from
				// m_Fans in name order.
				this.x_ManualFans.Children.Clear();
				foreach (IManualTuneThermalsInputManualDutyCycleFanController objController in objControllerList)
				{
					this.ConnectDutyCycle(objController);
				}

				IDictionaryEnumerator ienum = this.m_Fans.GetEnumerator();
				while (ienum.MoveNext())
				{
					this.x_ManualFans.Children.Add((CoolingSlider)ienum.Value);
				}

				// we need to set the state of the radio buttion based on the state of the
				// thermal plugin...
				if (this.m_objPerfTuneClient.PerfTune.ManualTune.Thermals.Mode.Value == ThermalControlMode.Manual)
				{
					// Checking a radio button raises its Checked handler, which writes this same
					// mode back to the plugin and applies it unless the palette is disabled.
					this.ManualOverrideRadioButton.IsChecked = true;
				}
				else
				{
					this.LetSystemManageFansRadioButton.IsChecked = true;
				}
			}
			catch (Exception objException)
			{
				// Any failure while connecting, such as a repeated slider name or a fan usage with
				// no matching MeterTypes name, is logged here and does not reach the caller.
				LoggerProxy.LogException(Resource.Error, objException);
			}
		}

		/// <summary>
		/// For each fan, inserts a plugin binding delegate into the manager. The manager will later
		/// accept the IPluginBoud delegate and call Update/Apply periodically.
		/// </summary>
		/// <param name="objController">objController is a pointer to the duty cycle controller to bind</param>
		private void ConnectDutyCycle(IManualTuneThermalsInputManualDutyCycleFanController objController)
		{
			ArrayList objSliderList = new ArrayList();
			CoolingSlider objSlider;
			double dDefaultValue;
            String strFanName = "UNKNOWN";

			// One controller may drive several fans; each usage other than None gets its own
			// slider bound to the same DutyCycle.
			foreach (FanUsages fanUsage in objController.FanUsages)
			{
                switch (fanUsage)
                {
                    case FanUsages.Cpu:
                        strFanName = Resource.CPU_FAN_NAME;
                        break;

                    case FanUsages.Inlet:
                        strFanName = Resource.INLET_FAN_NAME;
                        break;

                    case FanUsages.Outlet:
                        strFanName = Resource.OUTLET_FAN_NAME;
                        break;

                    case FanUsages.Aux:
                        strFanName = Resource.AUX_FAN_NAME;
                        break;

                    case FanUsages.None:
                        // Inside the foreach, continue moves on to the next fan usage, so a None
                        // usage gets no slider.
                        continue;
                }

                // Get the default value of the duty cycle			
				dDefaultValue = (float)this.m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue(objController.DutyCycle);

				// create a slider object to adjust this fan's output:
                objSlider = new CoolingSlider(strFanName, dDefaultValue, new RoutedEventHandler(this.OnApply));

				// create a delegate to encapuslate binding this slider to the plugin:				
				if(m_objManualTune.ConnectManualDuty(objController.DutyCycle, objSlider.Slider, strFanName, fanUsage, m_bAutoApply))
				{
					// MeterTypes is looked up by the FanUsages name, e.g. FanUsages.Cpu maps to
					// the MeterTypes value named Cpu; Enum.Parse throws if no such name exists.
					new FanSpeedIndicator(m_objPerfTuneClient, this.m_objPerfTuneClient.PerfTuneReadOnly.HardwareMonitor,
						(MeterTypes)Enum.Parse(typeof(MeterTypes), fanUsage.ToString()), objSlider.RPMs, false).Connect();

					objSliderList.Add(objSlider);
				}
			}

			// for each slider that is newely created because this duty cycle
			// has multiple fans, we need to add a reference to each of the 
			// remaining sliders.  This will insure that in the gui, adjustments
			// made to one fan slider update the other sliders that affect the
			// same duty cycle.

			foreach (CoolingSlider objRootSlider in objSliderList)
			{
				// Example: a controller with Cpu and Inlet usages yields two sliders; each is
				// stored in m_Fans and given the other through AddConnectedFan.
				this.m_Fans.Add(objRootSlider.Name, objRootSlider);

				foreach (CoolingSlider objAffectedSlider in objSliderList)
				{
					if (objRootSlider != objAffectedSlider)
					{
						objRootSlider.AddConnectedFan(objAffectedSlider);
					}
				}
			}
		}

		/// <summary>
		/// Handler for manual fan control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnManualCoolingSelected(object sender, RoutedEventArgs e)
		{
			// set the user interface to a state of 'user action required'
			this.UpdatePaletteState(CoolingSlider.CoolingMode.Manual);

			// set the mode of the thermal plugin to 'manual'
			this.m_objPerfTuneClient.PerfTune.ManualTune.Thermals.Mode.Value = ThermalControlMode.Manual;

            // When disabled, the plugin mode is still set to Manual, but it is neither applied nor
            // committed.
            if (!m_bPaletteDisabled)
            {
                this.m_objPerfTuneClient.PerfTune.ApplyManualTune();
                this.m_objPerfTuneClient.PerfTune.CommitManualTune();
            }
		}

		/// <summary>
		/// Handler for auto fan control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAutoCoolingSelected(object sender, RoutedEventArgs e)
		{
			// set the user interface to a state of 'automatic fan control'
			this.UpdatePaletteState(CoolingSlider.CoolingMode.Auto);

			// set the mode of the thermal plugin to 'automatic'
			this.m_objPerfTuneClient.PerfTune.ManualTune.Thermals.Mode.Value = ThermalControlMode.Auto;
            
            // Same gating as the manual handler: the Auto mode is stored but not applied while
            // disabled.
            if (!m_bPaletteDisabled)
            {
                this.m_objPerfTuneClient.PerfTune.ApplyManualTune();
                this.m_objPerfTuneClient.PerfTune.CommitManualTune();
            }
		}

		/// <summary>
		/// Handler for updating the state of the cooling palette's sliders to a mode (auto or manual).
		/// </summary>
		/// <param name="mode"></param>
		private void UpdatePaletteState(CoolingSlider.CoolingMode mode)
		{
			// x_ManualFans holds only the CoolingSlider children added by ConnectManualCooling, so
			// each child is cast directly.
			if (this.x_ManualFans != null)
			{
				IEnumerator children = this.x_ManualFans.Children.GetEnumerator();
				while (children.MoveNext())
				{
                    ((CoolingSlider)children.Current).Mode = mode;
				}
			}
		}

        /// <summary>
        /// Handler for slider value changed event.  Applies the value of the slider when its
        /// value has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnApply(object sender, RoutedEventArgs e)
        {
			Thread thrdApply = null;
			try
			{
				// Each slider change starts a new thread that receives the fan's delegate, looked
				// up by the source slider's Name, and passes it to ApplySingleValue.
				thrdApply = new Thread(ApplySingleValue);
				thrdApply.Start(this.m_objManualTune.GetFanDelegate(((CoolingSlider)e.Source).Name));
                
                LogInformativeMessage();
			}
			catch (Exception objException)
			{
				LoggerProxy.LogException(Resource.Error, objException);
			}			
        }

		/// <summary>
		/// Due to an issue with the sliders, we need to create a thread, to apply the changes.  We also need to make 
		/// sure that the thread is in the wpf dispatcher's context.
		/// </summary>
		/// <param name="parameterDelegate"></param>
		private void ApplySingleValue(Object parameterDelegate)
		{
			try
			{
				// The first call arrives on OnApply's worker thread and takes the else branch,
				// which queues this method on the dispatcher at Send priority; that second call
				// runs on the UI thread and starts the thread that runs AsynchronousApply.
				if (this.Dispatcher.Thread == Thread.CurrentThread)
				{
					Thread thrdApply = new Thread(AsynchronousApply);
					thrdApply.Start(parameterDelegate);
				}
				else
				{
					ApplyValueDelegate MyApply = new ApplyValueDelegate(ApplySingleValue);
					// Invoke a method in the context of this right Wpf window before executing the
					// asynchronous child (because the parameter delegate was constructed based
					// on this gui.)
					this.Dispatcher.BeginInvoke(DispatcherPriority.Send, MyApply, parameterDelegate);
				}
			}
			catch (Exception objException)
			{
				LoggerProxy.LogException(Resource.Error, objException);
			}			
        }

		/// <summary>
		/// Asynchronous heler method that calls apply of the delegate and applies the manual tune
		/// </summary>
		/// <param name="parameterDelegate"></param>
        private void AsynchronousApply(Object parameterDelegate)
        {
			// The fan's delegate applies first, then the whole manual tune is applied and
			// committed unless the palette is disabled.
			try
			{
				((IParameterDelegation)parameterDelegate).Apply();
                if (!m_bPaletteDisabled)
                {
                    this.m_objPerfTuneClient.PerfTune.ApplyManualTune();
                    this.m_objPerfTuneClient.PerfTune.CommitManualTune();
                }
            }
            catch (Exception except)
            {
				// This is an asyc delegated apply which can fail, it is just trace logged, because the user does not need to know about the exception.
				Console.WriteLine(except.ToString());
            }
        }

        /// <summary>
        /// Handler for dirty flag changed events of the manual tune. When an incompatible mode
        /// change requires a reboot, the palette is disabled.
        /// </summary>
        /// <param name="sender">sender is IDD's manual tune input.</param>
        /// <param name="new_value">new_value holds the new dirty flags.</param>
        private void ManualTune_OnDirtyFlagsChanged(IManualTuneInput sender, DirtyFlags new_value)
        {
			LoggerProxy.LogDebugMessage("CoolingPalette::ManualTune_OnDirtyFlagsChanged", "Dirty Flags changed " + new_value);

            // Bit test: any flag combination that includes IncompatibleModeChanged, with or
            // without other flags, disables the palette; every other combination enables it.
            if ((new_value & DirtyFlags.IncompatibleModeChanged) == DirtyFlags.IncompatibleModeChanged)
            {
				LoggerProxy.LogDebugMessage("CoolingPalette::ManualTune_OnDirtyFlagsChanged", "Cooling Palette disabled, reboot required");
                m_bPaletteDisabled = true;
                this.ToolTip = Resource.CoolingPaletteDisabledRebootRequired;
            }
            else
            {
                m_bPaletteDisabled = false;
                this.ToolTip = null;
            }

            // The content area and the footer buttons are toggled, and so are the choice panel and
            // each radio button inside it.
            this.ContentArea.IsEnabled = !m_bPaletteDisabled;
            this.FooterButtons.IsEnabled = !m_bPaletteDisabled;
            this.spCoolingPaletteChoice.IsEnabled = !m_bPaletteDisabled;
            this.LetSystemManageFansRadioButton.IsEnabled = !m_bPaletteDisabled;
            this.ManualOverrideRadioButton.IsEnabled = !m_bPaletteDisabled;
        }

		/// <summary>
		/// Matches ApplySingleValue's signature so it can be queued on the dispatcher with its
		/// single argument.
		/// </summary>
		private delegate void ApplyValueDelegate(Object Delegate);
        #endregion private methods
    }
}
