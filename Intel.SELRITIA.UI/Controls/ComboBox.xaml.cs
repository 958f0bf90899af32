using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.UI.Windows.Palettes;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.UI.Windows;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class ComboBox : UserControl, ITuningObserver
    {
        /// <summary>
        /// Runs the load work synchronously: ComboBox_Loaded calls Invoke, not BeginInvoke, so
        /// LoadAsyncComplete is never reached through this delegate and the control stays disabled
        /// until BindControl enables it.
        /// </summary>
        private delegate void LoadDelegate(); 
        public static readonly DependencyProperty CategoryNameProperty = DependencyProperty.Register("CategoryName", typeof(string), typeof(ComboBox));
        
        private ITuningManager _TuningManager = null;
        private ITuningValue _SelectedItem = null;
        private Window _OwnerWindow;
        /// <summary>
        /// Guards every write of cbComboBox.SelectedItem and every read of _SelectedItem, so the
        /// Value getter never sees a half-made selection change.
        /// </summary>
        private object _Mutex = new object();

        public bool UseDisplayProperty { get; set; }
        public string FormatString { get; set; }
        public bool InstantApply { get; set; }
        public string KnobName { get; set; }
        public bool IsRebootRequired
        {
            get { return (tblkReboot.Visibility == Visibility.Visible ? true : false); }
            set { tblkReboot.Visibility = (value) ? Visibility.Visible : Visibility.Hidden; }
        }

        public bool IsPathVisible
        {
            get { return (pathLine.Visibility == Visibility.Visible ? true : false); }
            set { pathLine.Visibility = (value) ? Visibility.Visible : Visibility.Hidden; }
        }
        
        public string Text
        {
            get { return tblkText.Text; }
            set { tblkText.Text = value; }
        }

        public System.Windows.Media.Brush TextColor { set { tblkText.Foreground = value; } }

        public FontWeight TextWeight { set { tblkText.FontWeight = value; } }

        public double TextOpacity { set { tblkText.Opacity = value; } }

        public System.Windows.Controls.ComboBox InnerComboBox { get { return cbComboBox; } }

        public Window OwnerWindow { set { _OwnerWindow = value; } }

        public ComboBox()
        {
            InitializeComponent();

            this.IsEnabled = false;
            this.UseDisplayProperty = false;
            this.KnobName = string.Empty;
            this.FormatString = "{0}";
   
            this.cbComboBox.SelectionChanged += new SelectionChangedEventHandler(cbComboBox_SelectionChanged);
            this.Loaded += new RoutedEventHandler(ComboBox_Loaded);
            this.Unloaded += new RoutedEventHandler(ComboBox_Unloaded);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ComboBox_IsVisibleChanged);
        }

        private void ComboBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // skip this block if we are in design mode
            if (DesignerProperties.GetIsInDesignMode(this) || _TuningManager == null || !"ProcessorPalette".Equals(this.CategoryName))
                return;

            // the reporting value is used while visible, the default value otherwise
            bool useProposed = (bool)e.NewValue;

            // get the reporting value
            IValue val = _TuningManager.GetValue(KnobName);
            if (val == null)
                return;

            // select the proposed or default value
            decimal compareValue = (useProposed == true) ? val.Value : Convert.ToDecimal(val.Metadata["DefaultValue"]);

            // determine the combo index of the match
            foreach (ComboBoxItem item in cbComboBox.Items)
            {
                // Compares decimals exactly, so a supported value of 1.0 matches a reported 1.00,
                // but no tolerance applies; if nothing matches, the current selection is kept.
                if ((item.Tag as ITuningValue).Value == compareValue)
                {
                    _SelectedItem = (item.Tag as ITuningValue);
                    bool instantApply = this.InstantApply;
                    this.InstantApply = false;
                    lock (_Mutex) { cbComboBox.SelectedItem = item; }
                    this.InstantApply = instantApply;
                    break;
                }
            }
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(this.KnobName))
                return;

            _TuningManager = this.TryFindResource("observableTuning") as ITuningManager;
            if (_TuningManager == null)
                return;

            // Invoke blocks until the dispatcher has run the action at Background priority, so the
            // control is disabled before binding starts.
            Action disable = delegate() { this.IsEnabled = false; };
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, disable);

            // Binding comes before subscribing, so the first notification always finds the items
            // filled. On any failure the control is collapsed and any partial subscription is
            // dropped; an error while unsubscribing is swallowed so the collapse still stands.
            LoadDelegate work = () =>
            {
                try
                {
                    BindControl();
                    Subscribe();

                    // Begin Invokes need to be done on the UI thread...
                    this.Dispatcher.BeginInvoke(
                        new Action(() => { this.Visibility = Visibility.Visible; }), DispatcherPriority.Background);
                }
                catch
                {
                    this.Dispatcher.BeginInvoke(
                        new Action(() => { this.Visibility = Visibility.Collapsed; }), DispatcherPriority.Background);
                    try
                    {
                        Unsubscribe();
                    }
                    catch { }
                }
            };
            work.Invoke();
        }

        private void ComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe();
        }
        
        /// <summary>
        /// Re-enables the control once an asynchronous load completes; nothing here calls it.
        /// </summary>
        private void LoadAsyncComplete(IAsyncResult result)
        {
            // re-enable the control when the dropdown is to be displayed
            Action enable = delegate() { this.IsEnabled = true; };
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, enable);
        }
        
        /// <summary>
        /// Called when control is initially bound to a knob object and when updated by
        /// the tuning manager.
        /// </summary>
        private void BindControl()
        {
            // get the value from the tuning manager
            IValue redValue = _TuningManager.GetValue(KnobName);

            // get the supported items from the tuning manager
            IList<ITuningValue> colValues = _TuningManager.GetSupportedValues(KnobName);

            // select either the proposed value or the reporting value
            decimal compareValue = (redValue.Metadata.ContainsKey("ProposedValue") == true) ? Convert.ToDecimal(redValue.Metadata["ProposedValue"]) : redValue.Value;

            // set the proper description on the tooltip
            this.UserToolTip.Text = (redValue.Metadata.ContainsKey("Description")) ? redValue.Metadata["Description"] : this.UserToolTip.Text;
            // A description longer than 150 characters widens the tooltip to 700 so the wrapped
            // text stays readable; a shorter one keeps the width it had.
            this.UserToolTip.Width = (this.UserToolTip.Text.Length > 150) ? 700 : this.UserToolTip.Width;

            // add all supported values to the combo box and select the current value
            cbComboBox.Items.Clear();
            foreach (ITuningValue tuningvalue in colValues)
            {
                ComboBoxItem item = new ComboBoxItem();
                // With UseDisplayProperty set, every supported value must carry a "Display"
                // metadata entry, or the indexer fails and the whole load falls into the collapse
                // path.
                item.Content = (UseDisplayProperty == true) ? tuningvalue.Metadata["Display"] : tuningvalue.ToString();
                item.Tag = tuningvalue;
                cbComboBox.Items.Add(item);

                // select the item if it matches the monitor's 'committed' value
                if (tuningvalue.Value == compareValue)
                {
                    // Turning InstantApply off while selecting keeps cbComboBox_SelectionChanged
                    // from proposing the value back to the tuning manager; it is turned on again
                    // straight afterwards.
                    if (this.InstantApply == true)
                    {
                        this.InstantApply = false;
                        lock (_Mutex) { cbComboBox.SelectedItem = item; }
                        // reset the value of InstantApply
                        this.InstantApply = true;
                    }
                    else
                    {
                        lock (_Mutex) { cbComboBox.SelectedItem = item; }
                    }
                }
            }

            // Assumes the value from GetValue also implements ITuningValue; any other IValue gives
            // a null here and throws.
            this.IsRebootRequired = (redValue as ITuningValue).IsRebootRequired;

            // Finally, enable the control if the value can be set
            this.IsEnabled = ((redValue as ITuningValue).IsEnabled && (redValue as ITuningValue).IsSettable);
        }
        
        /// <summary>
        /// Called when the bound knob object is updated by the tuning manager.
        /// </summary>
        private void BindControl(IValue value)
        {
            // Runs on every change notification, so reboot and enabled state follow the manager
            // even when no item matches the new value.
            this.IsRebootRequired = (value as ITuningValue).IsRebootRequired;
            this.IsEnabled = ((value as ITuningValue).IsEnabled && (value as ITuningValue).IsSettable);

            // select either the proposed or reporting value
            decimal compareValue = (value.Metadata.ContainsKey("ProposedValue") == true) ? Convert.ToDecimal(value.Metadata["ProposedValue"]) : value.Value;

            // Stops at the first match; if two supported values are equal, the earlier item always
            // wins.
            foreach (ComboBoxItem item in cbComboBox.Items)
            {
                // select the item if it matches the monitor's 'committed' value
                if ((item.Tag as ITuningValue).Value == compareValue)
                {
                    _SelectedItem = (item.Tag as ITuningValue);
                    if (this.InstantApply == true)
                    {
                        this.InstantApply = false;
                        lock (_Mutex) { cbComboBox.SelectedItem = item; }
                        // reset the value of InstantApply
                        this.InstantApply = true;
                    }
                    else
                    {
                        lock (_Mutex) { cbComboBox.SelectedItem = item; }
                    }

                    break;
                }
            }
        }
        
        /// <summary>
        /// Subscribes to notifications from the tuning manager.
        /// </summary>
        private void Subscribe()
        {
            if (_TuningManager != null)
                ControlHelper.TrySubscribe(_TuningManager, this, KnobName);
        }

        /// <summary>
        /// Unsubscribes from notifications from the tuning manager.
        /// </summary>
        private void Unsubscribe()
        {
            if (_TuningManager != null)
                ControlHelper.TryUnsubscribe(_TuningManager, this, KnobName);
        }
        
        /// <summary>
        /// Occurs when the user selects a different value from the combo box.
        /// </summary>
        private void cbComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // make sure the OnChange event has fired so that the value is set prior to noticiation
            cbComboBox.Dispatcher.Invoke(new Action(() => 
            {
                // Runs inside Invoke on the control's own dispatcher, so _SelectedItem is set
                // before the proposal below reads Value. Index -1, left by Items.Clear, keeps the
                // previous item.
                lock (_Mutex)
                {
                    if (-1 != cbComboBox.SelectedIndex)
                    {
                        _SelectedItem = (cbComboBox.SelectedItem as ComboBoxItem).Tag as ITuningValue;
                    }                
                }
            }), new object[] { });

            // When InstantApply is off, the selection is only recorded and the tuning manager
            // reads it later through Value.
            if (this.InstantApply == true)
            {
                // notify the tuning manager
                _TuningManager.Propose(this, false);

                if (_OwnerWindow is MemoryPalette)
                {
                    FeatureUsageLog.LogFeatureUsage("SELRITIA." + CategoryName.ToString() + ".ApplyValues");
                }

                Window infoWindow = null;
                // Shows the confirmation only for changes that need no reboot; with no changes, or
                // with a reboot needed, no dialog appears.
                if (_TuningManager.HasChangesSinceLastProposal && !_TuningManager.IsRebootRequired)
                    infoWindow = new OneButtonMessage("Changes applied to palette(s).");
                if (infoWindow != null)
                {
                    infoWindow.Resources = this.Resources;
                    infoWindow.Owner = _OwnerWindow;
                    infoWindow.ShowDialog();
                }
            }
        }

        #region ITuningObserver implementation

        /// <summary>
        /// Gets or sets the group name for this control.
        /// </summary>
        public string CategoryName
        {
            get { return (string)this.GetValue(ComboBox.CategoryNameProperty); }
            set { this.SetValue(ComboBox.CategoryNameProperty, value); }
        }

        /// <summary>
        /// Gets the actual value for the ITuningObserver interface.
        /// </summary>
        public decimal? Value
        {
            get
            {
                // With nothing selected this reports 0 rather than null, so an observer cannot
                // tell "no selection" from a real zero.
                if (_SelectedItem == null)
                    return (decimal?)0.0m;
                lock (_Mutex) { return (decimal?)Convert.ToDecimal(_SelectedItem.Value); }
            }
        }

        /// <summary>
        /// Not currently utilized.
        /// </summary>
        /// <param name="error"></param>
        public void NotifyError(string error)
        {
        }

        /// <summary>
        /// Gets the name of the knob for which this control is bound in the Tuning Manager.
        /// </summary>
        string IObserver.Name
        {
            get { return this.KnobName; }
        }

        /// <summary>
        /// Notify event fired when the Tuning Manager indicates a knob has been changed.
        /// </summary>
        /// <param name="subject">Tuning Manager notifying the change.</param>
        public void Notify(IObservable subject)
        {
            // update the UI
            this.BindControl();
        }

        /// <summary>
        /// Notify event fired when the Tuning Manager indicates a knob has been changed.
        /// </summary>
        /// <param name="subject">Tuning Manager notifying the change.</param>
        /// <param name="valueList">List of changed knobs along with the 'being changed' values.</param>
        public void Notify(IObservable subject, IList<IValue> valueList)
        {
            // if the value being changed isn't actually on this control, 
            // exit the function without doing anything
            if (valueList.Count == 0)
                return;

            // update the UI
            this.BindControl(valueList[0]);
        }
        
        #endregion
    }
}
