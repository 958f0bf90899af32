using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.Tuning;

namespace Intel.SELRITIA.UI.Controls
{
    /// <summary>
    /// <para>Interaction logic for LabelBox.xaml</para>
    /// </summary>
    public partial class LabelBox : UserControl, ITuningObserver, IObserver
    {
        public string KnobName { get; set; }

        // provide the capability of augmenting the text block with additional markup
        public string FormatString { get; set; }

        private ITuningManager _TuningManager;

        public bool IsRebootRequired
        {
            get { return (this.tblkReboot2.Visibility == Visibility.Visible); }
            set { tblkReboot2.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public bool IsPathVisible
        {
            get { return (this.pathLine2.Visibility == Visibility.Visible); }
            set { pathLine2.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public string CategoryName
        {
            get { return String.Empty; }
        }

        public string Text
        {
            get { return tblkText2.Text; }
            set { tblkText2.Text = value; }
        }

        public string LabelText
        {
            get { return tblkText3.Content.ToString(); }
            set { tblkText3.Content = value; }
        }

        public System.Windows.Controls.Label Label
        {
            get
            {
                return tblkText3;
            }
        }

        /// <summary>
        /// A Tag that cannot be converted yields 0 rather than null, so callers cannot tell a
        /// failed conversion from a real zero.
        /// </summary>
        public decimal? Value
        {
            get
            {
                try
                {
                    return Convert.ToDecimal(tblkText3.Tag);
                }
                catch
                {
                    return (Decimal) 0;
                }
            }
        }

        public LabelBox()
        {
            InitializeComponent();

            KnobName = String.Empty;
            FormatString = "{0}";
            Loaded += LabelBox_Loaded;
            Unloaded += LabelBox_Unloaded;
        }

        private void LabelBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing is bound or subscribed unless KnobName is set and an ITuningManager is found
            // as the "observableTuning" resource; the assignment inside the condition caches that
            // manager for Subscribe and Unsubscribe.
            if ((String.IsNullOrEmpty(KnobName)) || ((_TuningManager = TryFindResource("observableTuning") as ITuningManager) == null))
                return;

            // Binding runs before subscribing so the label shows the current value before any
            // change notification arrives.
            try
            {
                BindControl();
                Subscribe();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Tracking, "LabelBox::LabelBox_Loaded", String.Format("Error while trying to bind control with KnobName='{0}'.", KnobName));
                LoggingManager.Post(AlertType.Tracking, "LabelBox::LabelBox_Loaded", ex);
                // A knob that fails to bind collapses the control, so it takes no layout space.
                Visibility = Visibility.Collapsed;
                // Unsubscribe may itself throw when the subscription never completed; that failure
                // is swallowed so the load handler never throws.
                try
                {
                    Unsubscribe();
                }
                catch
                {
                    //Do nothing
                }
            }
        }

        private void LabelBox_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded can both fire more than once, so each load subscribes again and
            // each unload releases that subscription.
            Unsubscribe();
        }

        /// <summary>
        /// Bind the default value of the <see cref="LabelBox"/>
        /// </summary>
        private void BindControl()
        {
            IValue value = ((IObservable) _TuningManager).GetValue(KnobName);
            BindControl(value);
        }

        /// <summary>
        /// Bind the <see cref="LabelBox"/> with a specified valued
        /// </summary>
        /// <param name="value">value to be binded to the <see cref="LabelBox"/></param>
        /// <remarks>If the specified value is null, nothing is bound</remarks>
        private void BindControl(IValue value)
        {
            if (value == null)
                return;

            // Notifications may arrive off the UI thread; Invoke blocks the caller until the label
            // is updated on the dispatcher thread.
            Dispatcher.Invoke(
                new Action(() =>
                               {
                                   // only update the ToolTip if it hasn't already been specified
                                   if ((ToolTip == null) && (value.Metadata.ContainsKey("Description")))
                                       ToolTip = value.Metadata["Description"];

                                   // A ProposedValue in the metadata takes precedence over the
                                   // current value, so a pending setting is shown before it is
                                   // applied.
                                   var data = value.Metadata.ContainsKey("ProposedValue")
                                                  ? Convert.ToDecimal(value.Metadata["ProposedValue"])
                                                  : value.Value;

                                   // display the value, formatting it if requested
                                   tblkText3.Content = String.Format(FormatString, data);
                                   // The raw number is kept in Tag because Content holds the
                                   // formatted string, e.g. "{0} MHz" gives "100 MHz" in Content
                                   // while Tag stays 100.
                                   tblkText3.Tag = data;
                               }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Subscribe to receive notifications
        /// </summary>
        /// <remarks>
        /// This method will be responsible for calling Subscribe(KnobName), in order to register for data change
        /// notifications. The control is shown only if the subscription succeeds.
        /// </remarks>
        private void Subscribe()
        {
            if (_TuningManager == null)
                return;

            bool success = ControlHelper.TrySubscribe(_TuningManager, this, KnobName);
            // Hidden, unlike Collapsed, keeps the control's space in the layout when the
            // subscription fails.
            if (success)
                Visibility = Visibility.Visible;
            else
                Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Unsubscribe from receiving notifications
        /// </summary>
        /// <remarks>
        /// This method is called to unsubscribe from data change notifications when the control is unloaded.
        /// </remarks>
        private void Unsubscribe()
        {
            if (_TuningManager != null)
                ControlHelper.TryUnsubscribe(_TuningManager, this, KnobName);
        }

        #region Interface Support

        public void NotifyError(string s)
        {
        }

        string IObserver.Name
        {
            get { return KnobName; }
        }

        void IObserver.Notify(IObservable o)
        {
            BindControl();
        }

        void IObserver.Notify(IObservable o, IList<IValue> valueList)
        {
            // Hidden controls skip updates, and only the first entry of the list is used.
            if ((!IsVisible) || (valueList.Count == 0) || (valueList[0] == null))
                return;

            BindControl(valueList[0]);
        }

        #endregion Interface Support
    }
}
