namespace Intel.SELRITIA.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Tuning;

    /// <summary>
    ///     Checkbox control for application specific custom UI
    /// </summary>
    public partial class CheckBox : UserControl, ITuningObserver
    {
        #region Static Fields

        /// <summary>
        ///     DependancyProperty 'CategoryName'
        /// </summary>
        public static readonly DependencyProperty CategoryNameProperty =
            DependencyProperty.Register("CategoryName", typeof(string), typeof(CheckBox));

        #endregion

        #region Fields

        /// <summary>
        ///     Checkbox state variable
        /// </summary>
        private bool _IsChecked;

        /// <summary>
        /// The _ mutex.
        /// </summary>
        private object _Mutex = new object();

        /// <summary>
        ///     The reference to the Knob Tuning Manager
        /// </summary>
        private ITuningManager _TuningManager;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="CheckBox" /> class.
        /// </summary>
        public CheckBox()
        {
            this.InitializeComponent();
            // Stays disabled until BindControl reads IsEnabled and IsSettable from the bound
            // tuning value.
            this.IsEnabled = false;

            this.ValueList = new List<ITuningValue>();
            this.KnobName = string.Empty;
            // Both Checked and Unchecked go to one handler, which reads the final state from the
            // inner checkbox.
            this.chkCheckBox.Unchecked += this.CheckBox_CheckChanged;
            this.chkCheckBox.Checked += this.CheckBox_CheckChanged;

            this.Loaded += this.CheckBox_Loaded;
            this.Unloaded += this.CheckBox_Unloaded;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets a value indicating whether InstantApply.
        /// </summary>
        public bool InstantApply { get; set; }

        /// <summary>
        ///     Gets or sets the knob name.
        /// </summary>
        public string KnobName { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether IsRebootRequired.
        /// </summary>
        public bool IsRebootRequired
        {
            get
            {
                // Reboot state is kept only as the visibility of tblkReboot, so setting false
                // hides it without collapsing its layout space.
                if (this.tblkReboot.Visibility == Visibility.Visible)
                {
                    return true;
                }

                return false;
            }

            set
            {
                this.tblkReboot.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsPathVisible.
        /// </summary>
        public bool IsPathVisible
        {
            get
            {
                return this.pathLine.Visibility == Visibility.Visible;
            }

            set
            {
                this.pathLine.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        ///     Gets or sets the check box text message.
        /// </summary>
        public string Text
        {
            get
            {
                return this.tblkText.Text;
            }

            set
            {
                this.tblkText.Text = value;
            }
        }

        /// <summary>
        ///     Sets the check box Text object color.
        /// </summary>
        public Brush TextColor
        {
            set
            {
                this.tblkText.Foreground = value;
            }
        }

        /// <summary>
        ///     Sets the check box Text object weight.
        /// </summary>
        public FontWeight TextWeight
        {
            set
            {
                this.tblkText.FontWeight = value;
            }
        }

        /// <summary>
        ///     Sets the check box Text object opacity.
        /// </summary>
        public double TextOpacity
        {
            set
            {
                this.tblkText.Opacity = value;
            }
        }

        /// <summary>
        ///     Gets InnerCheckBox.
        /// </summary>
        public System.Windows.Controls.CheckBox InnerCheckBox
        {
            get
            {
                return this.chkCheckBox;
            }
        }

        /// <summary>
        ///     Gets or sets the list of values
        /// </summary>
        private List<ITuningValue> ValueList { get; set; }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the category name of the observable control.
        /// </summary>
        public string CategoryName
        {
            get
            {
                return (string)this.GetValue(CategoryNameProperty);
            }

            set
            {
                this.SetValue(CategoryNameProperty, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Notify on an IValue change.
        /// </summary>
        /// <param name="o">The Reference of IObservable.</param>
        public void Notify(IObservable o)
        {
            this.BindControl();
        }

        /// <summary>
        /// The notify.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <param name="valueList">
        /// The value list.
        /// </param>
        public void Notify(IObservable o, IList<IValue> valueList)
        {
            // An empty list is ignored, leaving the control in its last bound state; only the
            // first value is used.
            if (valueList.Count == 0)
            {
                return;
            }

            this.BindControl(valueList[0]);
        }

        #endregion

        #region Methods

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            // With no knob name there is nothing to look up, so the control stays unbound and
            // disabled.
            if (string.IsNullOrEmpty(this.KnobName))
            {
                return;
            }

            // The tuning manager is found as the "observableTuning" resource; if it is absent, the
            // control is neither bound nor subscribed.
            if ((this._TuningManager = this.TryFindResource("observableTuning") as ITuningManager) != null)
            {
                try
                {
                    // Binding comes before subscribing, so a knob that cannot be read throws here
                    // and is never subscribed.
                    this.BindControl();
                    this.Subscribe();
                }
                catch
                {
                    // Any failure hides the control, deferred to Background priority so it runs
                    // after the current load pass.
                    this.Dispatcher.BeginInvoke(new Action(() => { this.Visibility = Visibility.Collapsed; }), System.Windows.Threading.DispatcherPriority.Background, null);

                    try
                    {
                        // Unsubscribe failures are swallowed because the control is already being
                        // hidden.
                        this.Unsubscribe();
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void CheckBox_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unsubscribe();
        }

        private void BindControl()
        {
            // The "as" cast yields null if the manager returns another IList type; Value and
            // BindControl index this list.
            this.ValueList = this._TuningManager.GetSupportedValues(this.KnobName) as List<ITuningValue>;
            IValue value = this._TuningManager.GetValue(this.KnobName);
            this.BindControl(value);
        }

        private void BindControl(IValue value)
        {
            // Values that are not ITuningValue are rejected the same way as null, because reboot
            // and enabled state come from ITuningValue.
            if ((value == null) || (value as ITuningValue) == null)
            {
                throw new ArgumentNullException("value");
            }

            // Invoke marshals onto the UI thread because notifications may arrive from other
            // threads.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // A pending ProposedValue in metadata takes precedence over the applied
                        // value, so the box shows what is about to be set.
                        decimal result = value.Metadata.ContainsKey("ProposedValue")
                                             ? Convert.ToDecimal(value.Metadata["ProposedValue"])
                                             : value.Value;
                        this.IsRebootRequired = (value as ITuningValue).IsRebootRequired;
                        this.IsEnabled = (value as ITuningValue).IsEnabled && (value as ITuningValue).IsSettable;
                        // The tooltip falls back to the control's ToolTip text; a Description in
                        // the metadata replaces it.
                        this.UserToolTip.Text = this.ToolTip == null ? string.Empty : this.ToolTip.ToString();
                        this.UserToolTip.Text = value.Metadata.ContainsKey("Description")
                            ? value.Metadata["Description"]
                            : this.UserToolTip.Text;
                        // Text longer than 150 characters widens the tooltip to 700; shorter text
                        // keeps the current width.
                        this.UserToolTip.Width = this.UserToolTip.Text.Length > 150 ? 700 : this.UserToolTip.Width;
                        // The first supported value means off; anything else means on. With zero
                        // or one supported value the box is always checked. Example: list {0,1},
                        // result 0 gives unchecked.
                        this._IsChecked = this.ValueList.Count <= 1 || (result != this.ValueList[0].Value);
                        this.chkCheckBox.Unchecked -= this.CheckBox_CheckChanged;
                        this.chkCheckBox.Checked -= this.CheckBox_CheckChanged;
                        this.chkCheckBox.IsChecked = this._IsChecked;
                        this.chkCheckBox.Unchecked += this.CheckBox_CheckChanged;
                        this.chkCheckBox.Checked += this.CheckBox_CheckChanged;
                    }
                    catch (Exception e)
                    {
                        NotificationManager.Post(AlertType.Error, "CheckBox::BindControl", "Error occured while binding control to ITuningValue");
                        LoggingManager.Post(AlertType.Error, "CheckBox::BindControl", e);
                    }
                }), System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        private void Subscribe()
        {
            if (this._TuningManager != null)
            {
                ControlHelper.TrySubscribe(this._TuningManager, this, this.KnobName);
            }
        }

        private void Unsubscribe()
        {
            if (this._TuningManager != null)
            {
                ControlHelper.TryUnsubscribe(this._TuningManager, this, this.KnobName);
            }
        }

        private void CheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // The lock guards _IsChecked, which the Value getter also reads.
                lock (this._Mutex) this._IsChecked = this.chkCheckBox.IsChecked.GetValueOrDefault();
            });

            if (this.InstantApply)
            {
                // With InstantApply, each toggle proposes a change right away instead of waiting
                // for an explicit apply.
                this._TuningManager.Propose(this, false);
            }
        }

        /// <summary>
        ///     Implementing single method of Publisher/Observer framework.
        /// </summary>
        /// <param name="message">Notification message</param>
        public void NotifyError(string message)
        {
        }

        /// <summary>
        ///     Gets the value of check box state.
        /// </summary>
        public decimal? Value
        {
            get
            {
                // Checked maps to the last supported value and unchecked to the first. An empty
                // list throws, and with one value both states give the same value.
                return this._IsChecked ? this.ValueList[this.ValueList.Count - 1].Value : this.ValueList[0].Value;
            }
        }

        /// <summary>
        ///     Gets the name of the KnobName
        /// </summary>
        string IObserver.Name
        {
            get
            {
                return this.KnobName;
            }
        }

        #endregion
    }
}
