using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Intel.SELRITIA.UI.Windows;
using System.Collections.Generic;
using System.Windows.Threading;

using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class VoltageIndicatorLED : UserControl, IObserver
    {
        private IObservable _observableMonitor = null;

        /// <summary>
        /// Monitor from which the LED is bound to.
        /// </summary>
        public string MonitorName
        {
            get;
            set;
        }

        private System.Windows.Media.Brush OriginalIndicatorBrush
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if the LED displays yellow or red as a low alarm.
        /// </summary>
        public bool DisableLowIndicators
        {
            get;
            set;
        }

        public string IndicatorName
        {
            get
            {
                return (string)lblVoltageName.Content;
            }
            set
            {
                lblVoltageName.Content = value;
            }
        }

        /// <summary>
        /// Value of the indicator; default value is zero.
        /// </summary>
        public decimal Value
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets a formatted string for displaying in the value label.
        /// </summary>
        /// <remarks>Default is "{0:F2} V"</remarks>
        public string ValueFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Gets if the value of the indicator, as a string, is displayed; default is visible.
        /// </summary>
        public bool ShowValue
        {
            get
            {
                return lblVoltageValue.IsVisible;
            }
            set
            {
                lblVoltageValue.Visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Allows external listeners to subscribe to the 'off' light button.
        /// </summary>
        public Button IndicatorButton
        {
            get { return btnVoltageIndicator; }
        }

        #region Construtors

        public VoltageIndicatorLED()
        {
            InitializeComponent();
            this.Value = 0.0m;
            this.ValueFormat = "{0:F2} V";
            this.IndicatorName = String.Empty;
            // Keeps the brush from the XAML so the light can go back to its "off" look when low
            // alarms are disabled.
            this.OriginalIndicatorBrush = this.btnVoltageIndicator.Background;
            this.DisableLowIndicators = false;

            this.Loaded += new RoutedEventHandler(VoltageIndicatorLED_Loaded);
            this.Unloaded += new RoutedEventHandler(VoltageIndicatorLED_Unloaded);
        }

        #endregion

        private void VoltageIndicatorLED_Loaded(object sender, RoutedEventArgs e)
        {
            // simply exit if a monitor value is not specified
            if (String.IsNullOrEmpty(this.MonitorName))
                return;

            // otherwise try obtain a binding to the specified monitor
            _observableMonitor = this.TryFindResource("observableMonitor") as IObservable;
            if (_observableMonitor != null)
            { 
                // try to subscribe to the named monitor
                bool boundToMonitor = false;
                try
                {
                    // If subscribing fails or throws, the control collapses, so a monitor that
                    // cannot be bound never shows a stale light.
                    boundToMonitor = ControlHelper.TrySubscribe(_observableMonitor, this, this.MonitorName);
                }
                catch (Exception ex)
                {
                    NotificationManager.Post(AlertType.Warning, "Error initializing voltage indicator monitor", String.Format("Cannot subscribe to [{0}]", this.MonitorName));
                    LoggingManager.Post(AlertType.Warning, "Error initializing voltage indicator monitor", ex);
                }

                // show or hide the control based on subscription status
                this.Visibility = (boundToMonitor == true) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Checks _observableMonitor as well, because Loaded may have found no monitor resource.
        /// </summary>
        private void VoltageIndicatorLED_Unloaded(object sender, RoutedEventArgs e)
        {
            // simply exit if a monitor value is not specified
            if (String.IsNullOrEmpty(this.MonitorName) || _observableMonitor == null)
                return;

            // otherwise try to un-subscribe from the named monitor
            try
            {
                ControlHelper.TryUnsubscribe(_observableMonitor, this, this.MonitorName);
            }
            catch (Exception ex)
            {
                NotificationManager.Post(AlertType.Warning, "Error deinitializing voltage indicator monitor", String.Format("Cannot stop subscription for [{0}]", this.MonitorName));
                LoggingManager.Post(AlertType.Warning, "Error deinitializing voltage indicator monitor", ex);
            }
        }

        /// <summary>
        /// Notify event fired when the Monitor Manager indicates a new reporting value.
        /// </summary>
        /// <param name="subject">Monitor Manager.</param>
        public void Notify(IObservable subject)
        {
        }

        /// <summary>
        /// Notify event fired when the Monitor Manager indicates a new reporting value.
        /// </summary>
        /// <param name="subject">Monitor Manager.</param>
        /// <param name="valueList">List of changed monitors along with the 'being changed' values list.</param>
        public void Notify(IObservable subject, IList<IValue> valueList)
        {
            // exit if the control is not visible or we havent
            // received a value (yet)
            if (this.IsVisible == false || valueList.Count == 0 || valueList[0] == null)
                return;

            // assign the state / color of the LED based on the Min, Max, and Warning/Danger 
            // values of the monitor
            IValue monitor = valueList[0];
            // All six threshold keys must be present; if any is missing the light and the label
            // keep their last state.
            if (!monitor.Metadata.ContainsKey("Min") || !monitor.Metadata.ContainsKey("Max") || !monitor.Metadata.ContainsKey("LowDanger") || !monitor.Metadata.ContainsKey("HighDanger") || !monitor.Metadata.ContainsKey("LowWarning") || !monitor.Metadata.ContainsKey("HighWarning"))
                return;
            double currentValue = Convert.ToDouble(monitor.Value);
            double minValue = Convert.ToDouble(monitor.Metadata["Min"]);
            double maxValue = Convert.ToDouble(monitor.Metadata["Max"]);
            double lowDanger = Convert.ToDouble(monitor.Metadata["LowDanger"]);
            double highDanger = Convert.ToDouble(monitor.Metadata["HighDanger"]);
            double lowWarning = Convert.ToDouble(monitor.Metadata["LowWarning"]);
            double highWarning = Convert.ToDouble(monitor.Metadata["HighWarning"]);

            // define lambda functions for updating the UI thread
            Action<string> updateLabel = delegate(String s)
            {
                lblVoltageValue.Content = s;
            };
            Action<System.Windows.Media.Brush> updateIndicator = delegate(System.Windows.Media.Brush brush)
            {
                btnVoltageIndicator.Background = brush;
            };

            // update lbl voltage value
            lblVoltageName.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                updateLabel, String.Format(this.ValueFormat, currentValue));

            // update the red light if within a 'danger' zone
            if ((currentValue >= highDanger && currentValue <= maxValue) || 
                (currentValue >= minValue && currentValue <= lowDanger))
            {
                // With DisableLowIndicators set, any low-side alarm shows the original brush
                // instead of red or yellow.
                if (this.DisableLowIndicators == true && currentValue <= lowWarning)
                    btnVoltageIndicator.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        updateIndicator, OriginalIndicatorBrush);
                else
                    btnVoltageIndicator.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        updateIndicator, System.Windows.Media.Brushes.Red);
            }

            // update the yellow light if within a 'warning' zone
            if ((currentValue >= highWarning && currentValue < highDanger) || 
                (currentValue > lowDanger && currentValue <= lowWarning))
            {
                if (this.DisableLowIndicators == true && currentValue <= lowWarning)
                    btnVoltageIndicator.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        updateIndicator, OriginalIndicatorBrush);
                else
                    btnVoltageIndicator.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        updateIndicator, System.Windows.Media.Brushes.Yellow);
            }

            // update the green light if within a 'healthy' zone
            if (currentValue >= lowWarning && currentValue <= highWarning)
            {
                btnVoltageIndicator.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    updateIndicator, System.Windows.Media.Brushes.Green);
            }
        }
    }
}
