/*
 * Displays one monitored fan value in a label, formatted by ValueFormat. On load it looks up the
 * shared "observableMonitor" resource, subscribes through ControlHelper, and stays visible only if
 * that subscription reports success; on unload it unsubscribes. Incoming values are applied to the
 * label through its dispatcher. The first value that carries a "Description" metadata entry also
 * becomes the tooltip.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections;
using Intel.SELRITIA.Logging;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class FanSpeedControl : System.Windows.Controls.UserControl, IObserver
    {
        /// <summary>
        /// Set during load and checked at unload, so unloading unsubscribes only when a monitor was
        /// actually found.
        /// </summary>
        private IObservable _observableMonitor;

        public string DisplayName
        {
            get => this.x_CPUFanName.Text;
            set => this.x_CPUFanName.Text = value;
        }

        /// <summary>
        /// A comma-separated list is accepted here, but ControlHelper binds and unbinds only its
        /// first name.
        /// </summary>
        public string MonitorName { get; set; }

        /// <summary>
        /// Composite format applied to the raw value. The default "{0}" shows the value's own
        /// string form, while "{0} rpm" would render 1200 as "1200 rpm".
        /// </summary>
        public string ValueFormat { get; set; }

        public FanSpeedControl()
        {
            // Default values
            this.ValueFormat = "{0}";

            this.InitializeComponent();
            this.Loaded += this.FanSpeedControl_Loaded;            
            this.Unloaded += this.FanSpeedControl_Unloaded;
        }

        private void FanSpeedControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.MonitorName))
            {
                return;
            }

            if ((this._observableMonitor = this.TryFindResource("observableMonitor") as IObservable) == null)
            {
                return;
            }

            var subscribed = false;

            try
            {
                subscribed = ControlHelper.TrySubscribe(this._observableMonitor, this, this.MonitorName);
            }
            catch (Exception exception)
            {
                NotificationManager.Post(AlertType.Error, "Error initializing fan speed monitor", $"Cannot subscribe to [{this.MonitorName}]");
                LoggingManager.Post(AlertType.Error, "Error initializing fan speed monitor", exception);
            }

            // Hidden rather than Collapsed, so an unbound control still keeps its layout space.
            this.Visibility = subscribed ? Visibility.Visible : Visibility.Hidden;
        }

        private void FanSpeedControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.MonitorName)) && (this._observableMonitor != null))
            {
                try
                {
                    ControlHelper.TryUnsubscribe(this._observableMonitor, this, this.MonitorName);
                }
                catch (Exception exception)
                {
                    NotificationManager.Post(AlertType.Error, "Error deinitializing fan speed monitor", $"Cannot stop subscription for [{this.MonitorName}]");
                    LoggingManager.Post(AlertType.Error, "Error deinitializing fan speed monitor", exception);
                }
            }
        }

        void IObserver.Notify(IObservable o)
        {
        }

        /// <summary>
        /// Only the first entry of the list is shown. The update is posted with BeginInvoke, so
        /// this method returns at once and the label changes later on the UI thread, whatever
        /// thread the monitor calls from.
        /// </summary>
        void IObserver.Notify(IObservable o, IList<IValue> valueList)
        {
            // If control is not visible, then don't both updating it
            if (!this.IsVisible)
            {
                return;
            }

            // Verify the control
            if ((valueList.Count == 0) || (valueList[0] == null))
            {
                return;
            }

            Action<IValue> action = new Action<IValue>(value =>
            {
                // Any exception is swallowed and the label keeps its previous text, for example a
                // FormatException from a malformed ValueFormat.
                try
                {
                    // The tooltip is set once; later values never replace it.
                    if (this.ToolTip == null && value.Metadata.ContainsKey("Description"))
                    {
                        this.ToolTip = value.Metadata["Description"];
                    }

                    this.lblCPUFan.Content = string.Format(this.ValueFormat, value.Value);
                }
                catch
                {
                }

            });

            this.lblCPUFan.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, valueList[0]);
        }
    }
}
