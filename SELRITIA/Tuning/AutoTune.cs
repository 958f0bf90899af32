/*
 * Connects the auto-tune parameters of a performance-tuning client to WPF controls, and keeps
 * seven labels showing how far each rail's maximum voltage sits above its normal value. The
 * constructor caches the client's auto-tune input. The Connect* methods then wrap each parameter
 * and its control in a delegation object held in a field; the private helpers pick the delegation
 * type from the control's type and disconnect any delegation already in that field first. Each
 * *OverVoltLimit method binds one label to a max-voltage reader through an event handler, whose
 * callback turns the value into a percentage with CalculateVoltagePercentage and writes it to that
 * label. Disconnect releases every delegation and disposes every voltage handler.
 */
using System;
using System.Text;
using System.Windows.Controls;

using Intel.PerfTune.Public;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Delegation;
using Intel.SELRITIA.Logging;
using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// m_objClient comes from AbstractTune. The public Connect* methods that build delegations
    /// themselves, and the *OverVoltLimit methods, return silently when it is null. The methods
    /// that go through the private helpers pass it on unchecked.
    /// </summary>
    public class AutoTune : AbstractTune
    {
        /// <summary>
        /// Cached once in the constructor. The *OverVoltLimit methods and
        /// CalculateVoltagePercentage read their max and normal voltage readers from it. If it is
        /// null, the *OverVoltLimit methods log a NullReferenceException and leave their label
        /// untouched.
        /// </summary>
        private IAutoTuneInput _AutoTuneInput;

        private ListBox _ListboxTaskList;

        #region ParameterEventHandlers for far out overvoltage display
        /// <summary>
        /// One handler per voltage rail. Each *OverVoltLimit method disposes the previous handler
        /// before creating a new one, and Disconnect disposes all of them and sets them to null.
        /// </summary>
        private ParameterEventHandlerWpfForm<float> _PchOverVoltageEventHandler;
        private ParameterEventHandlerWpfForm<float> _IohOverVoltageEventHandler;
        private ParameterEventHandlerWpfForm<float> _CpuOverVoltageEventHandler;
        private ParameterEventHandlerWpfForm<float> _FsbOverVoltageEventHandler;
        private ParameterEventHandlerWpfForm<float> _MemoryOverVoltageEventHandler;
        private ParameterEventHandlerWpfForm<float> _MchOverVoltageEventHandler;
        private ParameterEventHandlerWpfForm<float> _QpiOverVoltageEventHandler;
        #endregion

        private ParameterEventHandlerWpfForm<int> _ParameterEventHandler;

        #region Labels for the far out overvoltage settings
        /// <summary>
        /// Target labels written by the *_OnValueChanged callbacks. Each is stored by its
        /// *OverVoltLimit method before the handler is created, because the callback writes through
        /// this field and would throw on null.
        /// </summary>
        private Label _lblIohOverVoltLimit;
        private Label _lblCpuOverVoltLimit;
        private Label _lblFsbOverVoltLimit;
        private Label _lblMemOverVoltLimit;
        private Label _lblMchOverVoltLimit;
        private Label _lblQpiOverVoltLimit;
        private Label _lblPchOverVoltLimit;
        #endregion

        #region Parameter Delegations
        /// <summary>
        /// One delegation per tuning option, filled by the matching Connect* method. Disconnect
        /// calls Disconnect on every one that is set.
        /// </summary>
        protected IParameterDelegation m_ParameterDelegation_TaskTime;
        protected IParameterDelegation m_ParameterDelegation_ManfLimits;
        protected IParameterDelegation m_ParameterDelegation_BeyondLimits;
        protected IParameterDelegation m_ParameterDelegation_ExtremeLimits;
        protected IParameterDelegation m_ParameterDelegation_OptimizeCPU;
        protected IParameterDelegation m_ParameterDelegation_OptimizeMemory;
        protected IParameterDelegation m_ParameterDelegation_OptimizePCIE;
        protected IParameterDelegation m_ParameterDelegation_Reboot;
        #endregion

        #region Format for overvoltage percentage
        // Used to format overvolt %
        private string _Format = "{0:F2} %";
        #endregion

        /// <summary>
        /// Reads the auto-tune input from m_objClient right after the base constructor runs. If
        /// m_objClient is null at that point, this dereference throws from the constructor.
        /// </summary>
        public AutoTune(PerfTuneClient objClient)
            :
            base(objClient)
        {
            _AutoTuneInput = m_objClient.PerfTune.AutoTune;
        }

        #region Connect_ParameterReader

        /// <summary>
        /// Binds a read-only parameter to a display control, replacing whatever delegation pd held.
        /// Only a null input returns false, and in that case the old delegation in pd is kept. The
        /// control is matched on its exact runtime type name, so a subclass of ProgressBar or Label
        /// does not match. For any unmatched type, pd is left null and true is still returned.
        /// </summary>
        private bool Connect_ParameterReader<T>(IParameterReader<T> input, System.Windows.Controls.Control control, string format, Label label, ref IParameterDelegation pd, bool bReadActualValue) where T : IComparable
        {
            if (null == input)
            {
                return false;
            }

            // The old delegation is disconnected so it stops updating the control. pd is passed by
            // ref, so the caller's field is cleared too.
            if (null != pd)
            {
                pd.Disconnect();
                pd = null;
            }

            switch (control.GetType().ToString())
            {
                case "System.Windows.Controls.ProgressBar":
                    // Only the progress-bar path takes the separate label argument; the label path
                    // writes its formatted text into the control itself.
                    pd = new ProgressBarParameterDelegation<IParameterReader<T>, T>(m_objClient, input, format, (ProgressBar)(object)control, label, bReadActualValue);
                    break;
                case "System.Windows.Controls.Label":
                    pd = new LabelParameterDelegation<IParameterReader<T>, T>(m_objClient, input, format, (Label)(object)control, bReadActualValue);
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Same as the overload above, except that fConversionFactor is handed to the label
        /// delegation; the progress-bar path ignores it.
        /// </summary>
        private bool Connect_ParameterReader<T>(IParameterReader<T> input, System.Windows.Controls.Control control, string format, Label label, ref IParameterDelegation pd, float fConversionFactor, bool bReadActualValue) where T : IComparable
        {
            if (null == input)
            {
                return false;
            }

            if (null != pd)
            {
                pd.Disconnect();
                pd = null;
            }

            switch (control.GetType().ToString())
            {
                case "System.Windows.Controls.ProgressBar":
                    pd = new ProgressBarParameterDelegation<IParameterReader<T>, T>(m_objClient, input, format, (ProgressBar)(object)control, label, bReadActualValue);
                    break;
                case "System.Windows.Controls.Label":
                    pd = new LabelParameterDelegation<IParameterReader<T>, T>(m_objClient, input, format, (Label)(object)control, fConversionFactor, bReadActualValue);
                    break;
                default:
                    break;
            }

            return true;
        }

        #endregion

        #region Connect_Discrete

        /// <summary>
        /// Supports IParameterInputContinuousNumeric
        /// Supports NumericUpDown and Slider
        /// </summary>
        private bool Connect_ContinuousNumeric<T>(IParameterInputContinuousNumeric<T> input, System.Windows.Controls.Control control, bool ApplyMode, ref IParameterDelegation pd) where T : IComparable
        {
            if (null == input)
            {
                return false;
            }

            // As in the other helpers, the previous delegation is disconnected before the control
            // type is examined. A later failure therefore leaves pd null rather than keeping the
            // old binding.
            if (null != pd)
            {
                pd.Disconnect();
                pd = null;
            }

            // The control is matched on its exact type name, like in Connect_ParameterReader. Both
            // branches cast the input to the float interface whatever T is, so an input that does
            // not implement IParameterInputContinuousNumeric<float> throws InvalidCastException
            // here. By then the old delegation has already been disconnected.
            switch (control.GetType().ToString())
            {
                case "Intel.SELRITIA.CustomControls.NumericUpDown":
                    LoggerProxy.LogInfoMessage(Resource.Info, "Connecting NumericUpDown Control: " + ((Intel.SELRITIA.CustomControls.NumericUpDown)(object)control).ToString());
                    pd = new NumericUpDownFloatParameterDelegation<IParameterInputContinuousNumeric<float>>(m_objClient, (IParameterInputContinuousNumeric<float>)(object)input, (Intel.SELRITIA.CustomControls.NumericUpDown)(object)control, ApplyMode);
                    break;
                case "System.Windows.Controls.Slider":
                    LoggerProxy.LogInfoMessage(Resource.Info, "Connecting Slider Control: " + ((System.Windows.Controls.Slider)(object)control).ToString());
                    pd = new SliderParameterDelegation<float>(m_objClient, (IParameterInputContinuousNumeric<float>)(object)input, (System.Windows.Controls.Slider)(object)control, ApplyMode);

                    break;
                default:
                    break;
            }

            return true;
        }



        /// <summary>
        /// Supports IParameterDiscrete
        /// Supports ComboBox, CheckBox and RadioButton
        /// </summary>
        private bool Connect_Discrete<T>(IParameterInputDiscrete<T> input, System.Windows.Controls.Control control, bool ApplyMode, T CheckValue, ref IParameterDelegation pd) where T : IComparable
        {
            if (null == input)
            {
                return false;
            }

            if (null != pd)
            {
                pd.Disconnect();
                pd = null;
            }

            // These are is-tests, so subclasses of ComboBox, CheckBox and RadioButton also match,
            // unlike the name matching in the other helpers. Any other control leaves pd null and
            // still returns true.
            if (control is ComboBox)
            {
                pd = new ComboBoxParameterDelegation<IParameterInputDiscrete<T>, T>(m_objClient, input, (ComboBox)(object)control, ApplyMode);
            }
            else if (control is CheckBox)
            {
                // The check-box path needs a bool input and ignores CheckValue. For a non-bool T,
                // the cast throws InvalidCastException after pd has been cleared.
                pd = new CheckBoxParameterDelegation<IParameterInputDiscrete<bool>>(m_objClient, (IParameterInputDiscrete<bool>)(object)input, (System.Windows.Controls.CheckBox)(object)control, ApplyMode);
            }
            else if (control is RadioButton)
            {
                // Only the radio-button path uses CheckValue; it is passed with the button into
                // that button's own delegation.
                pd = new RadioButtonParameterDelegation<T, IParameterInputDiscrete<T>>(m_objClient, input, CheckValue, (System.Windows.Controls.RadioButton)(object)control, ApplyMode);
            }

            return true;
        }

        #endregion

        #region Connect to Control Methods
        /// <summary>
        /// Assigns the field directly, without the Disconnect call the helpers make on an earlier
        /// delegation. A null client returns without doing anything. Any exception while building
        /// the delegation is logged, leaving the field as it was.
        /// </summary>
        public void ConnectTaskTime<U>(U input, ComboBox combobox, bool ApplyMode) where U : IParameterInputDiscrete<TimeSpan>
        {
            if (null == m_objClient)
                return;

            try
            {
                m_ParameterDelegation_TaskTime = new TimespanComboBoxParameterDelegation<IParameterInputDiscrete<TimeSpan>>(m_objClient, input, combobox, ApplyMode);
            }
            catch (Exception e)
            {
                LoggerProxy.LogException("Exception in ConnectTaskTime()", e);
            }
        }

        /// <summary>
        /// The cast to IParameterInputDiscrete&lt;T&gt; happens outside any try, so an input that
        /// is not discrete throws InvalidCastException to the caller. A null input casts to null,
        /// and Connect_Discrete then returns false.
        /// </summary>
        public bool ConnectManfLimits<T,U>(T CheckValue, U input, System.Windows.Controls.RadioButton rdbutton, bool ApplyMode)  where T : IComparable where U : IParameterInput<T>
        {
            return Connect_Discrete((IParameterInputDiscrete<T>)input, rdbutton, ApplyMode, CheckValue, ref m_ParameterDelegation_ManfLimits);
        }

        /// <summary>
        /// Builds the radio-button delegation straight from IParameterInput&lt;T&gt; rather than
        /// through Connect_Discrete, so the input need not be discrete. Any exception is logged
        /// and the field keeps its previous value.
        /// </summary>
        public void ConnectBeyondLimits<T,U>(T CheckValue, U input, System.Windows.Controls.RadioButton rdbutton, bool ApplyMode) where T : IComparable where U : IParameterInput<T>
        {
            if (null == m_objClient)
                return;
            try
            {
                m_ParameterDelegation_BeyondLimits = new RadioButtonParameterDelegation<T, IParameterInput<T>>(m_objClient, input, CheckValue, rdbutton, ApplyMode);
            }
            catch (Exception e)
            {
                LoggerProxy.LogException("Exception in ConnectBeyondLimits()", e);
            }
        }

        /// <summary>
        /// Same pattern as ConnectBeyondLimits, storing into the extreme-limits field.
        /// </summary>
        public void ConnectExtremeLimits<T,U>(T CheckValue, U input, System.Windows.Controls.RadioButton rdbutton, bool ApplyMode) where T : IComparable where U : IParameterInput<T>
        {
            if (null == m_objClient)
                return;
            try
            {
                m_ParameterDelegation_ExtremeLimits = new RadioButtonParameterDelegation<T, IParameterInput<T>>(m_objClient, input, CheckValue, rdbutton, ApplyMode);
            }
            catch (Exception e)
            {
                LoggerProxy.LogException("Exception in ConnectExtremeLimits()", e);
            }
        }

        /// <summary>
        /// The false passed as CheckValue is ignored on the check-box path of Connect_Discrete. The
        /// discrete cast throws InvalidCastException to the caller if the input does not implement
        /// IParameterInputDiscrete&lt;bool&gt;.
        /// </summary>
        public bool ConnectOptimizeCPU<U>(U input, System.Windows.Controls.CheckBox chkbox, bool ApplyMode) where U : IParameterInput<bool>
        {
            return Connect_Discrete((IParameterInputDiscrete<bool>)input, chkbox, ApplyMode, false, ref m_ParameterDelegation_OptimizeCPU);}

        /// <summary>
        /// Same as ConnectOptimizeCPU, storing into the memory-optimisation field.
        /// </summary>
        public bool ConnectOptimizeMemory<U>(U input, System.Windows.Controls.CheckBox chkbox, bool ApplyMode) where U : IParameterInput<bool>
        { 
            return Connect_Discrete((IParameterInputDiscrete<bool>)input, chkbox, ApplyMode, false, ref m_ParameterDelegation_OptimizeMemory);}

        /// <summary>
        /// Same as ConnectOptimizeCPU, storing into the PCIe-optimisation field.
        /// </summary>
        public bool ConnectOptimizePCIE<U>(U input, System.Windows.Controls.CheckBox chkbox, bool ApplyMode) where U : IParameterInput<bool>
        { 
            return Connect_Discrete((IParameterInputDiscrete<bool>)input, chkbox, ApplyMode, false, ref m_ParameterDelegation_OptimizePCIE);
        }

        /// <summary>
        /// Uses the non-discrete IParameterInput&lt;bool&gt; directly, like ConnectBeyondLimits. A
        /// null client is ignored and construction exceptions are logged.
        /// </summary>
        public void ConnectReboot<U>(U input, System.Windows.Controls.CheckBox chkbox, bool ApplyMode) where U : IParameterInput<bool>
        {
            if (null == m_objClient)
                return;
            try
            {
                m_ParameterDelegation_Reboot = new CheckBoxParameterDelegation<IParameterInput<bool>>(m_objClient, (IParameterInput<bool>)input, chkbox, ApplyMode);
            }
            catch (Exception e)
            {
                LoggerProxy.LogException("Exception in ConnectReboot()", e);
            }
        }
        #endregion

        #region Number of Tasks ComboBox initialization and event handling
        /// <summary>
        /// Reacts to the number of tuning tasks selected parameter by reloading the task list
        /// </summary>
        private void NumSelectedTuningTasks_OnValueChanged(IParameterReader<int> input, int new_value)
        {
            // We need the auto tune input before we can start
            if (null != _AutoTuneInput)
            {
                LoadTaskList(_ListboxTaskList);
            }
        }

        public void LoadTaskList(ListBox listTaskList)
        {
        }
        #endregion

        #region Overvoltage Initialization
        /// <summary>
        /// Binds the label to the NorthBridgePCH maximum-voltage reader. The steps run in a fixed
        /// order: dispose the old handler, look up the reader, store the label the callback writes
        /// to, create the handler, then call the callback once by hand. Any exception is logged and
        /// swallowed, including a NullReferenceException from a null auto-tune input.
        /// </summary>
        public void PchOverVoltLimit ( Label lblOvervoltLimit )
        {
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _PchOverVoltageEventHandler) _PchOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.NorthBridgePCH];
                // Must be stored before the handler and the direct call below can invoke the
                // callback, because the callback writes through this field and not through its
                // parameter.
                _lblPchOverVoltLimit = lblOvervoltLimit;
                _PchOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>(m_objClient, objOvervoltLimit, this.PchVoltage_OnValueChanged, lblOvervoltLimit);
                // Fills the label immediately from the current reading, rather than relying on the
                // handler to deliver a first value.
                this.PchVoltage_OnValueChanged(objOvervoltLimit, objOvervoltLimit.Value);
            }
            catch (Exception e)
            {
                LoggerProxy.LogException( "Exception in PchOverVoltLimit()", e);
            }
        }

        /// <summary>
        /// Same sequence as PchOverVoltLimit, for the NorthBridge rail and _lblIohOverVoltLimit.
        /// </summary>
        public void IohOverVoltLimit ( Label lblOvervoltLimit )
        {
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _IohOverVoltageEventHandler) _IohOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.NorthBridge];
                _lblIohOverVoltLimit = lblOvervoltLimit;
                _IohOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>( m_objClient, objOvervoltLimit, this.IohVoltage_OnValueChanged, lblOvervoltLimit );
                this.IohVoltage_OnValueChanged( objOvervoltLimit, objOvervoltLimit.Value );
            }
            catch ( Exception e )
            {
                LoggerProxy.LogException("Exception in IohOverVoltLimit()", e );
            }
        }
        /// <summary>
        /// Initializes the CPU overvoltage limit control
        /// </summary>
        public void CpuOverVoltLimit ( Label lblOvervoltLimit )
        {
            // Same sequence as PchOverVoltLimit, for the CPU rail and _lblCpuOverVoltLimit.
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _CpuOverVoltageEventHandler) _CpuOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.CPU];
                _lblCpuOverVoltLimit = lblOvervoltLimit;
                _CpuOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>( m_objClient, objOvervoltLimit, this.CpuVoltage_OnValueChanged, lblOvervoltLimit );
                this.CpuVoltage_OnValueChanged( objOvervoltLimit, objOvervoltLimit.Value );
            }
            catch ( Exception e )
            {
                LoggerProxy.LogException( "Exception in CpuOverVoltLimit()", e);
            }
        }

        /// <summary>
        /// Same sequence as PchOverVoltLimit, for the FSBTerm rail and _lblFsbOverVoltLimit.
        /// </summary>
        public void FsbOverVoltLimit ( Label lblOvervoltLimit )
        {
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _FsbOverVoltageEventHandler) _FsbOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.FSBTerm];
                _lblFsbOverVoltLimit = lblOvervoltLimit;
                _FsbOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>( m_objClient, objOvervoltLimit, this.FsbVoltage_OnValueChanged, lblOvervoltLimit );
                this.FsbVoltage_OnValueChanged( objOvervoltLimit, objOvervoltLimit.Value );
            }
            catch ( Exception e )
            {
                LoggerProxy.LogException( "Exception in FsbOverVoltLimit()", e);
            }
        }

        /// <summary>
        /// Same sequence as PchOverVoltLimit, for the Memory rail and _lblMemOverVoltLimit.
        /// </summary>
        public void MemoryOverVoltLimit ( Label lblMemoryOverVoltLimit )
        {
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _MemoryOverVoltageEventHandler) _MemoryOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.Memory];
                _lblMemOverVoltLimit = lblMemoryOverVoltLimit;
                _MemoryOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>( m_objClient, objOvervoltLimit, this.MemoryVoltage_OnValueChanged, lblMemoryOverVoltLimit );
                this.MemoryVoltage_OnValueChanged( objOvervoltLimit, objOvervoltLimit.Value );
            }
            catch ( Exception e )
            {
                LoggerProxy.LogException("Exception in MemoryOverVoltLimit()", e );
            }
        }

        /// <summary>
        /// Same sequence as PchOverVoltLimit, for the MemoryController rail and
        /// _lblMchOverVoltLimit.
        /// </summary>
        public void MchOverVoltLimit ( Label lblMchOverVoltLimit )
        {
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _MchOverVoltageEventHandler) _MchOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.MemoryController];
                _lblMchOverVoltLimit = lblMchOverVoltLimit;
                _MchOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>( m_objClient, objOvervoltLimit, this.MchVoltage_OnValueChanged, lblMchOverVoltLimit );
                this.MchVoltage_OnValueChanged( objOvervoltLimit, objOvervoltLimit.Value );
            }
            catch ( Exception e )
            {
                LoggerProxy.LogException("Exception in MchOverVoltLimit()", e);
            }
        }

        /// <summary>
        /// Same sequence as PchOverVoltLimit, for the QuickPathInterconnect rail and
        /// _lblQpiOverVoltLimit.
        /// </summary>
        public void QpiOverVoltLimit ( Label lblQpiOverVoltLimit )
        {
            IParameterReader<float> objOvervoltLimit = null;
            if (null == m_objClient)
                return;
            try
            {
                if (null != _QpiOverVoltageEventHandler) _QpiOverVoltageEventHandler.Dispose();
                objOvervoltLimit = _AutoTuneInput.VoltageLimits.MaxVoltages[ConfigurableVoltages.QuickPathInterconnect];
                _lblQpiOverVoltLimit = lblQpiOverVoltLimit;
                _QpiOverVoltageEventHandler = new ParameterEventHandlerWpfForm<float>( m_objClient, objOvervoltLimit, this.QpiVoltage_OnValueChanged, lblQpiOverVoltLimit );
                this.QpiVoltage_OnValueChanged( objOvervoltLimit, objOvervoltLimit.Value );
            }
            catch ( Exception e )
            {
                LoggerProxy.LogException( "Exception in QpiOverVoltLimit()", e);
            }
        }

        #endregion

        #region Overvoltage Event Handler
        /// <summary>
        /// Calculates the voltage percentage the new value is relative to the normal voltage
        /// </summary>
        private float CalculateVoltagePercentage ( float fNewValue, ConfigurableVoltages eConfigurableVoltages )
        {
            float fLocalNewValue = 0;

            // This log line reads the normal voltage before the zero test below, so a failing
            // normal-voltage lookup throws even when fNewValue is zero.
            LoggerProxy.LogDebugMessage( "CalculateVoltagePercentage", eConfigurableVoltages.ToString() + " new value=" + fNewValue + " normal value=" + _AutoTuneInput.VoltageLimits.NormalVoltages[eConfigurableVoltages].Value.ToString() );
            
            // A zero limit returns 0, not the -100 the formula would give (0 / normal * 100 -
            // 100).
            if ( 0 != fNewValue )
            {
                // The ratio to normal, as a percentage, minus 100 leaves only the excess. A limit
                // of 1.5 against a normal of 1.25 gives 120 - 100 = 20; a limit of 1.0 gives 80 -
                // 100 = -20. A zero normal value makes the float division give infinity rather
                // than throwing.
                fLocalNewValue = fNewValue / _AutoTuneInput.VoltageLimits.NormalVoltages[eConfigurableVoltages].Value * 100;
                fLocalNewValue -= 100;
            }

            return fLocalNewValue;
        }

        /// <summary>
        /// Calculate the Chipset Overvoltage setting
        /// </summary>
        private void PchVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
            float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.NorthBridgePCH);
            // _Format is set only by its initializer, so this guard always passes.
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                // F2 rounds to two decimals in the current culture, so 20 becomes 20.00 % and the
                // decimal separator follows the user's locale.
                sb.AppendFormat ( _Format, fNewValue );
         		// Writes to the label stored by PchOverVoltLimit; if that field is still null,
         		// this throws NullReferenceException.
         		_lblPchOverVoltLimit.Content = sb.ToString();
            }
        }

        /// <summary>
        /// Calculate the Chipset Overvoltage setting
        /// </summary>
        private void IohVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
            // Same conversion and formatting as PchVoltage_OnValueChanged, using the NorthBridge
            // normal voltage.
            float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.NorthBridge);
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
               sb.AppendFormat ( _Format, fNewValue );
          		_lblIohOverVoltLimit.Content = sb.ToString();
            }
        }
        
        /// <summary>
        /// Calculate the CPU Overvoltage setting
        /// </summary>
        private void CpuVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
            // Same conversion and formatting, using the CPU normal voltage.
            float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.CPU);
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat ( _Format, fNewValue );
         		_lblCpuOverVoltLimit.Content = sb.ToString();
            }
        }

      
        /// <summary>
        /// Calculate the FSB Overvoltage setting
        /// </summary>
        private void FsbVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
            // Same conversion and formatting, using the FSBTerm normal voltage.
            float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.FSBTerm);
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat ( _Format, fNewValue );
          		_lblFsbOverVoltLimit.Content = sb.ToString();
            }
        }


        /// <summary>
        /// Calculate the memory Overvoltage setting
        /// </summary>
        private void MemoryVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
            // Same conversion and formatting, using the Memory normal voltage.
            float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.Memory);
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat ( _Format, fNewValue );
          		_lblMemOverVoltLimit.Content = sb.ToString();
            }
        }
        

        /// <summary>
        /// Calculate the memory controller Overvoltage setting
        /// </summary>
        private void MchVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
            // Same conversion and formatting, using the MemoryController normal voltage.
            float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.MemoryController);
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat ( _Format, fNewValue );
          		_lblMchOverVoltLimit.Content = sb.ToString();
            }
        }
 
        /// <summary>
        /// Calculate the QPI Overvoltage setting
        /// </summary>
        private void QpiVoltage_OnValueChanged ( IParameterReader<float> sender, float new_value )
        {
             // Same conversion and formatting, using the QuickPathInterconnect normal voltage.
             float fNewValue = CalculateVoltagePercentage(new_value, ConfigurableVoltages.QuickPathInterconnect);
            if ( _Format != null && _Format.Length > 0 )
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat ( _Format, fNewValue );
          		_lblQpiOverVoltLimit.Content = sb.ToString();
            }
         }
         #endregion

           #region AbstractTune methods

        /// <summary>
        /// Disconnect ParameterDelegations and Control event handlers
        /// </summary>
        public override void Disconnect()
        {
            // The delegations are disconnected but their fields keep the references.
            if ( null != m_ParameterDelegation_TaskTime )
            {
                m_ParameterDelegation_TaskTime.Disconnect();
            }
            if (null != m_ParameterDelegation_ManfLimits)
            {
                m_ParameterDelegation_ManfLimits.Disconnect();
            }
            if ( null != m_ParameterDelegation_BeyondLimits )
            {
                m_ParameterDelegation_BeyondLimits.Disconnect();
            }
            if ( null != m_ParameterDelegation_ExtremeLimits )
            {
                m_ParameterDelegation_ExtremeLimits.Disconnect();
            }
            if ( null != m_ParameterDelegation_OptimizeCPU )
            {
                m_ParameterDelegation_OptimizeCPU.Disconnect();
            }
            if ( null != m_ParameterDelegation_OptimizeMemory )
            {
                m_ParameterDelegation_OptimizeMemory.Disconnect();
            }
            if ( null != m_ParameterDelegation_OptimizePCIE )
            {
                m_ParameterDelegation_OptimizePCIE.Disconnect();
            }
            if ( null != m_ParameterDelegation_Reboot )
            {
                m_ParameterDelegation_Reboot.Disconnect();
            }

            // The handlers below are disposed and set to null, so a later *OverVoltLimit call or a
            // repeated Disconnect skips them.
            if ( null != _ParameterEventHandler )
            {
                _ParameterEventHandler.Dispose();
                _ParameterEventHandler = null;
            }
            
            if ( null != _IohOverVoltageEventHandler )
            {
                _IohOverVoltageEventHandler.Dispose();
                _IohOverVoltageEventHandler = null;
            }

            if ( null != _CpuOverVoltageEventHandler )
            {
                _CpuOverVoltageEventHandler.Dispose();
                _CpuOverVoltageEventHandler = null;
            }

            if ( null != _FsbOverVoltageEventHandler )
            {
                _FsbOverVoltageEventHandler.Dispose();
                _FsbOverVoltageEventHandler = null;
            }

            if ( null != _MemoryOverVoltageEventHandler )
            {
                _MemoryOverVoltageEventHandler.Dispose();
                _MemoryOverVoltageEventHandler = null;
            }

            if ( null != _MchOverVoltageEventHandler )
            {
                _MchOverVoltageEventHandler.Dispose();
                _MchOverVoltageEventHandler = null;
            }

            if ( null != _QpiOverVoltageEventHandler )
            {
                _QpiOverVoltageEventHandler.Dispose();
                _QpiOverVoltageEventHandler = null;
            }

            // The label fields are not cleared here, so each label keeps the last percentage
            // written to it.
            if ( null != _PchOverVoltageEventHandler )
            {
                _PchOverVoltageEventHandler.Dispose();
                _PchOverVoltageEventHandler = null;
            }
        }

        #endregion
    }
}
