/*
 * Shows a choice between manual fan override and letting the system manage fans, for the tuning
 * setting named by KnobName. On load it looks up the tuning manager resource, binds the two radio
 * buttons to the setting's supported values and subscribes for changes; on unload it unsubscribes
 * and drops the manager. Checking the manual option proposes this palette to the manager, which
 * reads the choice back through ITuningObserver.Value. Checking the system option resets the
 * palette's category and shows a confirmation. _IsBindingFinished is cleared before each rebind so
 * that checking the buttons from code does not run those actions.
 */
namespace Intel.SELRITIA.UI.Windows.Palettes
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Tuning;
    using Intel.SELRITIA.UI.Controls;

    /// <summary>
    /// Interaction logic for CoolingPalette.xaml
    /// </summary>
    public partial class CoolingPalette : Palette, ITuningObserver
    {
        /// <summary>
        /// False until Bind has set the radio buttons, so the Checked handlers ignore checks made
        /// while binding.
        /// </summary>
        bool _IsBindingFinished;
        ITuningManager _TuningManager;

        public string KnobName { get; set; }

        public CoolingPalette()
        {
            InitializeComponent();

            // On these two boards the fan controllers 02 to 04 are switched to the DC manual knob
            // names.
            if (Intel.SELRITIA.Utilities.IntelMotherboard.IsKingsberg ||
                Intel.SELRITIA.Utilities.IntelMotherboard.IsSharpsberg)
            {
                x_FanController02.KnobName = "FANCONTROLLER_02_DC_MANUAL";
                x_FanController03.KnobName = "FANCONTROLLER_03_DC_MANUAL";
                x_FanController04.KnobName = "FANCONTROLLER_04_DC_MANUAL";
            }

            _IsBindingFinished = false;
            // This name is used for the value lookup, the subscription and IObserver.Name.
            KnobName = "THERMAL_MODE";
            Loaded += new RoutedEventHandler(CoolingPalette_Loaded);
            Unloaded += new RoutedEventHandler(CoolingPalette_Unloaded);
        }

        /// <summary>
        /// This overload sets no KnobName and attaches no Loaded or Unloaded handler, so a palette
        /// built this way never binds or subscribes.
        /// </summary>
        public CoolingPalette(string s) : base(s)
        {
        }

        void CoolingPalette_Loaded(object sender, RoutedEventArgs e)
        {
            // A missing resource, or one that is not an ITuningManager, leaves _TuningManager
            // null, and the palette stays unbound and unsubscribed.
            _TuningManager = TryFindResource("observableTuning") as ITuningManager;

            if (_TuningManager != null)
            {
                // Bind runs before subscribing so the buttons already show the current value when
                // notifications start.
                Bind();
                ControlHelper.TrySubscribe(_TuningManager, this, KnobName);
            }
        }

        private void Bind()
        {
            try
            {
                IValue value = _TuningManager.GetValue(KnobName);
                IList<ITuningValue> valueList = _TuningManager.GetSupportedValues(KnobName);

                // Any exception here is logged and leaves _IsBindingFinished false, including one
                // raised when fewer than two supported values come back.
                Bind(value, valueList);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(
                    AlertType.Error,
                    "CoolingPalette::Bind()",
                    ex);
            }
        }

        private void Bind(IValue value, IList<ITuningValue> valueList)
        {
            // The first value is the disable value hard coded by layout xaml solution (go figure)
            ManualOverrideRadioButton.Tag = valueList[0];
            // The second value is the enabled value hard coded by layout xaml solution (go figure)
            LetSystemManageFansRadioButton.Tag = valueList[1];

            // A ProposedValue in the metadata takes precedence over the current value.
            decimal manualValue = value.Metadata.ContainsKey("ProposedValue")
                ? Convert.ToDecimal(value.Metadata["ProposedValue"])
                : value.Value;

            // Only an exact match with the first supported value selects manual override. For
            // example, with supported values 0 and 1, a value of 0 checks manual, while 1 or any
            // other value checks system managed.
            if (manualValue == valueList[0].Value)
            {
                ManualOverrideRadioButton.SetValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, true);
            }
            else
            {
                LetSystemManageFansRadioButton.SetValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, true);
            }

            // Set last so the SetValue calls above reach the Checked handlers while they still
            // return early.
            _IsBindingFinished = true;
        }

        void CoolingPalette_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_TuningManager != null)
            {
                ControlHelper.TryUnsubscribe(_TuningManager, this, KnobName);
            }

            _TuningManager = null;
        }

        protected void RestoreCoolingButton_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as unchecked. Checking the system option raises its Checked
            // handler, which resets the category once binding has finished.
            if ((!LetSystemManageFansRadioButton.IsChecked.HasValue || !(LetSystemManageFansRadioButton.IsChecked.Value)))
            {
                // First toggle As we cannot choose a value that is already in place
                LetSystemManageFansRadioButton.IsChecked = true;
                FeatureUsageLog.LogFeatureUsage(string.Format("SELRITIA.{0}.RestoreValues", Title));
            }
        }

        /// <summary>
        /// Event handler for the OnAutoCooling checked event of the control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnAutoCoolingSelected_Checked(object sender, RoutedEventArgs e)
        {
            if (!_IsBindingFinished)
            {
                return;
            }

            if (_TuningManager != null)
            {
                // The palette title is the category name, the same value CategoryName returns.
                _TuningManager.Reset(Title);
                OneButtonMessage msg = new OneButtonMessage("Changes applied to palette(s).");
                msg.Resources = Resources;
                msg.Owner = this;
                msg.ShowDialog();
            }
        }

        /// <summary>
        /// Event handler for the OnManualCooling checked event of the control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnManualCoolingSelected_Checked(object sender, RoutedEventArgs e)
        {
            if (!_IsBindingFinished)
            {
                return;
            }

            if (_TuningManager != null)
            {
                // The manager reads the chosen value back through ITuningObserver.Value.
                _TuningManager.Propose(this);
            }
        }

        #region ITuningObserver Members

        public string CategoryName
        {
            get
            {
                return this.Title;
            }
        }

        decimal? ITuningObserver.Value
        {
            get
            {
                // Returns the Tag value of the system option when it is checked, otherwise the
                // manual option's; both Tags are set by Bind.
                if (LetSystemManageFansRadioButton.IsChecked.GetValueOrDefault() &&
                    LetSystemManageFansRadioButton.IsChecked != null)
                {
                    return ((LetSystemManageFansRadioButton.Tag as IValue).Value);
                }
                else
                {
                    return ((ManualOverrideRadioButton.Tag as IValue).Value);
                }
            }
        }

        void ITuningObserver.NotifyError(string s)
        {
        }

        #endregion

        #region IObserver Members

        string IObserver.Name
        {
            get
            {
                return KnobName;
            }
        }

        public void Notify(IObservable o)
        {
            // Cleared first so the rebinding does not propose or reset.
            _IsBindingFinished = false;
            Bind();
        }

        /// <summary>
        /// Clears the flag as the overload above does, so the rebinding does not fire the Checked
        /// handlers. It assumes the palette is loaded, since _TuningManager is cleared on unload.
        /// </summary>
        public void Notify(IObservable o, IList<IValue> valueList)
        {
            _IsBindingFinished = false;
            // Supported values come from the manager, but the current value comes from the
            // observable passed in.
            IList<ITuningValue> tvList = _TuningManager.GetSupportedValues(KnobName);
            Bind(o.GetValue(KnobName), tvList);
        }
        #endregion
    }
}
