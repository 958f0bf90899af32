/*
 * Shows a title and one monitored value, formatted by FormatString, for the name in MonitorName.
 * Loading finds the "observableMonitor" resource and subscribes through ControlHelper, hiding the
 * control when that fails; unloading unsubscribes. Value updates are sent to the UI thread with
 * BeginInvoke. The first value that carries a "Description" metadata entry becomes the tooltip.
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
	public partial class Label : System.Windows.Controls.UserControl, IObserver
	{
        /// <summary>
        /// Kept from load so that unload unsubscribes from the same observable.
        /// </summary>
        private IObservable _observableMonitor;
		/// <summary>
		/// Composite format for the value, "{0}" by default; a value of 42 with "{0} %" shows "42
		/// %".
		/// </summary>
		public string FormatString { get; set; }
		public string MonitorName { get; set; }

        public string Title
        {
            get => System.Convert.ToString(TextLabel.Content);
            set => TextLabel.Content = value;
        }

		public string Value
        {
            get => System.Convert.ToString(ValueLabel.Content);
            set => ValueLabel.Content = value;
        }

		public Label()
        {
			InitializeComponent();
			
			this.FormatString = "{0}";
			// With an empty name, Loaded returns before touching Visibility, so the control stays
			// visible with its design-time content and is never bound.
			this.MonitorName = string.Empty;

			this.Loaded += Label_Loaded;
			this.Unloaded += Label_Unloaded;
		}

		private void Label_Loaded(object sender, RoutedEventArgs e)
        {
			if (string.IsNullOrEmpty(this.MonitorName))
			{
				return;
            }

			if ((_observableMonitor = this.TryFindResource("observableMonitor") as IObservable) == null)
            {
				return;
            }
				
			var subscribed = false;

            try
            {
                subscribed = ControlHelper.TrySubscribe(_observableMonitor, this, this.MonitorName);
			}
			catch (Exception exception)
            {                
				NotificationManager.Post(AlertType.Error, "Error initializing label monitor", $"Cannot subscribe to [{this.MonitorName}]");
				LoggingManager.Post(AlertType.Error, "Error initializing label monitor", exception);
			}

			// Hidden, not Collapsed, so a control whose name could not be bound still keeps its
			// layout slot.
			this.Visibility = subscribed ? Visibility.Visible : Visibility.Hidden;
		}

		private void Label_Unloaded(object sender, RoutedEventArgs e)
        {
			if ((!string.IsNullOrEmpty(this.MonitorName)) && (this._observableMonitor != null))
            {
                try
                {
                    ControlHelper.TryUnsubscribe(_observableMonitor, this, this.MonitorName);
                }
                catch (Exception exception)
                {                    
					NotificationManager.Post(AlertType.Error, "Error deinitializing label monitor", $"Cannot stop subscription for [{this.MonitorName}]");
					LoggingManager.Post(AlertType.Error, "Error deinitializing label monitor", exception);
				}
			}
		}

        void IObserver.Notify(IObservable o)
        {
        }

        /// <summary>
        /// Skipped while the control is not visible, and only the first value in the list is
        /// displayed.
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
				// The tooltip is taken once, from the first value that has a Description, and
				// later values leave it unchanged.
				if (this.ToolTip == null && value.Metadata.ContainsKey("Description"))
				{
					this.ToolTip = value.Metadata["Description"];
				}

                this.ValueLabel.Content = string.Format(this.FormatString, valueList[0].Value);

            });

            this.ValueLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, valueList[0]);
        }
    }
}
