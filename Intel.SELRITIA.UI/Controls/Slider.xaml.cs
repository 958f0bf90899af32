/*
 * Wraps a WPF slider that shows and edits one tuning knob, with a label for a related monitor
 * reading. On load it looks up a tuning manager ("observableTuning") and a monitor
 * ("observableMonitor"), reads the current values, and subscribes to both under KnobName and
 * MonitorName. Each notification is routed by its type: tuning values refresh the slider, and
 * other values refresh the reading label. When the mouse is released, the slider position is
 * stored in _Value under a lock, and with InstantApply the control proposes itself to the tuning
 * manager, which can then read Value. Any failure while binding or subscribing collapses the
 * control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.Utilities.Extensions;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class Slider : UserControl, ITuningObserver, IObserver
    {
        public string DisplayName
        {
            get
            {
                return Convert.ToString(this.x_FanName.Content);
            }
            set
            {
                this.x_FanName.Content = value;
            }
        }

        public string FormatString
        {
            get;
            set;
        }

        public bool InstantApply
        {
            get;
            set;
        }

        public string KnobName
        {
            get;
            set;
        }

        public string MonitorName
        {
            get;
            set;
        }

        public System.Windows.Controls.Slider InnerSlider
        {
            get
            {
                return this.x_SliderControl;
            }
            set
            {
                this.x_SliderControl = value;
            }
        }

        #region Constructors

        static Slider()
        {
            // Dependency properties need to be registered on the control
            // so they can work in XAML (ergo their name is tucked away here)
            CategoryNameProperty = DependencyProperty.Register("CategoryName", typeof(string), typeof(Slider));
        }

        /// <summary>
        /// Guards _Value, which is written from dispatcher callbacks and mouse handlers and read
        /// through the Value getter.
        /// </summary>
        private object _Mutex = new object();

        public Slider()
        {
            LoggingManager.Post(AlertType.Debug, "Slider::Slider()", "Base initialization for Slider");
            InitializeComponent();
            // With an empty KnobName, Loaded returns before any lookup, so the slider stays
            // unbound until a name is set in XAML.
            this.InstantApply = false;
            this.KnobName = String.Empty;
            this.MonitorName = string.Empty;
            this.FormatString = "{0}";
            _Value = 0.0M;

            this.Loaded += new RoutedEventHandler(Slider_Loaded);
            this.Unloaded += new RoutedEventHandler(Slider_Unloaded);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The order is monitor bind, knob bind, then subscribe. A missing knob name or resource
        /// returns quietly, and MonitorName is not checked here.
        /// </summary>
        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.KnobName))
            {
                return;
            }

            // When this lookup or the next one fails, any fields already assigned stay set;
            // Unsubscribe later checks each one for null.
            if ((this._TuningManager = TryFindResource("observableTuning") as ITuningManager) == null)
            {
                return;
            }

            if ((this._MonitorManager = TryFindResource("observableMonitor") as IObservable) == null)
            {
                return;
            }

            try
            {
                this.BindMonitor();
                this.BindKnob();
                this.Subscribe();
            }
            catch
            {
                // The control is collapsed, and a best-effort unsubscribe undoes a partial
                // subscription; errors from it are swallowed.
                this.Visibility = Visibility.Collapsed;
                try
                {
                    this.Unsubscribe();
                }
                catch
                {

                }
            }
        }

        private void Slider_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unsubscribe();
        }

        #endregion

        #region Member functions

        /// <summary>
        /// Bind to monitor information
        /// </summary>
        private void BindMonitor()
        {
            IValue monitorValue = this._MonitorManager.GetValue(this.MonitorName);

            this.BindMonitor(monitorValue);
        }

        /// <summary>
        /// Bind the mointor values to the control.
        /// </summary>
        /// <param name="value">The monitor value.</param>
        private void BindMonitor(IValue value)
        {
            // The tooltip prefers the metadata Description and otherwise shows the formatted
            // reading; for example, FormatString "{0} RPM" with d = 1200 gives "1200 RPM".
            var socketData = new Action<Double>(d =>
            {
                x_FanRPM.ToolTip = value.Metadata.ContainsKey("Description") ?
                    value.Metadata["Description"] :
                    String.Format(FormatString, d);

                x_FanRPM.Content = String.Format(FormatString, d);
            });

            // value.Value is converted on the calling thread, and only the label update is queued.
            this.x_FanRPM.Dispatcher.BeginInvoke(DispatcherPriority.Normal, socketData, Convert.ToDouble(value.Value));
        }

        private void BindKnob()
        {
            IValue knobValue = ((IObservable)this._TuningManager).GetValue(this.KnobName);
            // The "as" cast yields null when the returned collection isn't a List, and then the
            // min/max update in BindKnob is skipped.
            var knobValueList = this._TuningManager.GetSupportedValues(this.KnobName) as List<ITuningValue>;

            this.BindKnob(knobValue, knobValueList);
        }

        private void BindKnob(IValue currentValue, IList<ITuningValue> valueList)
        {
            // Any value that isn't an ITuningValue, including null, leaves the slider untouched.
            var currentTuningValue = currentValue as ITuningValue;

            if (currentValue == null || currentTuningValue == null)
            {
                return;
            }

            Action setValue = () =>
            {
                this.IsEnabled = currentTuningValue.IsEnabled && currentTuningValue.IsSettable;

                if (currentValue.Metadata.ContainsKey("Description"))
                {
                    // Description is used as a format string, with DisplayName filling {0}.
                    this.ToolTip = String.Format(currentValue.Metadata["Description"], this.DisplayName);
                }

                // Notifications pass a null list, so the range set at load stays in effect
                // afterwards.
                if (valueList != null
                    && valueList.Count > 0)
                {
                    this.InnerSlider.Minimum = Convert.ToDouble(valueList.GetMinValue().Value);
                    this.InnerSlider.Maximum = Convert.ToDouble(valueList.GetMaxValue().Value);
                }

                // A pending ProposedValue in the metadata wins over the applied value. Math.Round
                // on a decimal rounds halves to even: 42.5 gives 42, 43.5 gives 44.
                Decimal currentProposal = currentValue.Metadata.ContainsKey("ProposedValue") ?
                    Convert.ToDecimal(currentValue.Metadata["ProposedValue"]) : currentValue.Value;

                this.InnerSlider.Value = Convert.ToDouble(Math.Round(currentProposal));
                lock (_Mutex)
                {
                    // _Value is read back from the slider, so it holds the value after WPF clamps
                    // it to Minimum/Maximum; for example, a proposal of 150 with Maximum 100
                    // stores 100.
                    _Value = Convert.ToDecimal(x_SliderControl.Value);
                }
            };

            this.Dispatcher.BeginInvoke(setValue);
        }

        /// <summary>
        /// Throws a bare Exception when either manager is missing or refuses the subscription;
        /// Slider_Loaded catches it. The monitor is subscribed first, so a knob failure leaves a
        /// monitor subscription for the catch to remove.
        /// </summary>
        private void Subscribe()
        {
            if (this._MonitorManager == null
                || !ControlHelper.TrySubscribe(this._MonitorManager, this, this.MonitorName))
            {
                throw new Exception();
            }

            if (this._TuningManager == null
                || !ControlHelper.TrySubscribe(this._TuningManager, this, this.KnobName))
            {
                throw new Exception();
            }
        }

        private void Unsubscribe()
        {
            if (this._MonitorManager != null)
            {
                // Results of TryUnsubscribe are ignored, so this can run after a partial or failed
                // subscribe.
                ControlHelper.TryUnsubscribe(this._MonitorManager, this, this.MonitorName);
            }

            if (this._TuningManager != null)
            {
                ControlHelper.TryUnsubscribe(this._TuningManager, this, this.KnobName);
            }
        }

        #endregion

        #region Internal control handlers

        /// <summary>
        /// When value is changed in the Slider, update the toolbtip with the current value.
        /// (Note that the actual value is not committed here, only when the mouse is released)
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            LoggingManager.Post(AlertType.Debug, "Slider::Slider_ValueChanged", e.ToString());
            x_SliderControl.Dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    // The tooltip always shows the rounded value with "%", independent of
                    // FormatString.
                    x_SliderControl.ToolTip = Math.Round(x_SliderControl.Value).ToString() + "%";
                }));
        }

        /// <summary>
        /// When the mouse is released (when the user has finished dragging the thumb or clicked the track)
        /// propose the new value in the hardware manager. Only do this if InstantApply is true.
        /// </summary>
        private void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LoggingManager.Post(AlertType.Debug, "Slider::PreviewMouseLeftButtonUp", e.ToString());
            lock (_Mutex)
            {
                // _Value changes only on release or rebind, not on every ValueChanged, so Value
                // reflects the last committed position.
                _Value = Convert.ToDecimal(x_SliderControl.Value);
            }

            // Without InstantApply the value is still stored, so Value can be read later by
            // whoever triggers the proposal.
            if (InstantApply)
            {
                _TuningManager.Propose(this);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// This must be defined in order to set its value from XAML.
        /// </summary>
        public static readonly DependencyProperty CategoryNameProperty;
        public string CategoryName
        {
            get { return (string)GetValue(CategoryNameProperty); }
            set { SetValue(CategoryNameProperty, value); }
        }


        public Decimal? Value
        {
            get
            {
                Decimal? retval = null;

                lock (_Mutex)
                {
                    // Always returns a rounded number; the getter never yields null.
                    retval = (Decimal?)Math.Round(_Value);
                }
                return retval;
            }
        }

        #endregion

        #region ITuningObserver Members

        public void NotifyError(string s)
        {
            // Tuning errors are rethrown to whoever calls NotifyError.
            throw new Exception(s);
        }

        string IObserver.Name
        {
            // The tuning and monitor managers identify this observer by KnobName.
            get { return KnobName; }
        }

        #endregion

        #region IObserver Members

        /// <summary>
        /// A notification without values makes the control re-read both values from the managers.
        /// </summary>
        public void Notify(IObservable o)
        {
            this.BindMonitor();
            this.BindKnob();
        }

        public void Notify(IObservable o, IList<IValue> valueList)
        {
            if (valueList[0] is ITuningValue)
            {
                // A null list keeps the existing slider range; only the value, enabled state and
                // tooltip refresh.
                this.BindKnob(valueList[0], null);
            }
            else
            {
                this.BindMonitor(valueList[0]);
            }
        }

        #endregion

        #region Member variables

        private decimal _Value;
        private IObservable _MonitorManager;
        private ITuningManager _TuningManager;

        #endregion
    }
}
