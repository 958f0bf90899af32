/*
 * Shows a title and a value computed from one or more comma-separated monitors, combined by
 * Calculate into a sum, a product or just the first value. Binding reads the current value of
 * every named monitor, subscribes to each, computes the result and writes it to the label
 * synchronously on the UI thread. Each notification repeats the whole binding, so the result
 * always comes from fresh reads and not from the list that was passed in. A failure during
 * calculation collapses the control and unsubscribes it.
 */
using System;
using System.Windows;
using Intel.SELRITIA.Logging;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Intel.SELRITIA.UI.Controls
{
	public partial class LabelEx : UserControl, IObserver
	{
		#region Nested Classes

		/// <summary>
		/// None shows only the first monitor's value; Add and Multiply fold over all the values.
		/// </summary>
		public enum Operators
		{
			Add,
			Multiply,
			None
		}
		
		#endregion

        private IObservable _observableMonitor;

        public Operators Calculate { get; set; }
        public string FormatString { get; set; }
		public string MonitorName { get; set; }

		public string Title
        {
			get => System.Convert.ToString(this.TextLabel.Content);
			set => this.TextLabel.Content = value;
		}

		public string Value
        {
			get => System.Convert.ToString(ValueLabel.Content);
			set => ValueLabel.Content = value;
		}

		public LabelEx()
        {
			InitializeComponent();
			
			this.FormatString = "{0}";
			this.MonitorName = string.Empty;
			this.Calculate = Operators.None;

			this.Loaded		+= LabelEx_Loaded;
            this.Unloaded   += LabelEx_Unloaded;
		}

		/// <summary>
		/// Values are read and subscriptions are made outside the try block, so an exception from
		/// GetValue or Subscribe reaches the caller instead of collapsing the control.
		/// </summary>
		private void BindControl()
		{
			if (string.IsNullOrEmpty(MonitorName))
			{
				return;
			}
			if ((_observableMonitor = this.TryFindResource("observableMonitor") as IObservable) == null)
			{
				return;
			}

			var valueList = new List<IValue>();

			foreach (var monitorName in this.MonitorName.Split(new char[] { ',' }))
			{
				valueList.Add(_observableMonitor.GetValue(monitorName));
				_observableMonitor.Subscribe(monitorName, this);
			}

			try
			{
				this.BindControl(valueList);
			}
			catch (Exception exception)
			{
				LoggingManager.Post(AlertType.Debug, "LabelBoxEx::BindControl", $"Error while trying to bind control with MonitorName='{this.MonitorName}'.");
				LoggingManager.Post(AlertType.Debug, "LabelBoxEx::BindControl", exception);

				// Hide control on error
				this.Visibility = Visibility.Collapsed;

                // Unsubscribe monitors
                try
                {
                    // Collapsed removes the control from layout. Exceptions from unsubscribing are
                    // ignored, so the logged error stays the original one.
                    this.Unsubscribe();
                }
                catch
                {
                }
            }
		}

        /// <summary>
        /// TryUnsubscribe receives the whole MonitorName and acts only on its first comma-separated
        /// name.
        /// </summary>
        private void Unsubscribe()
        {
            if (this._observableMonitor != null)
            {
                ControlHelper.TryUnsubscribe(_observableMonitor, this, this.MonitorName);
            }
        }

		private void BindControl(IList<IValue> valueList)
		{
            // The seed is 0 for Add and 1 for Multiply. For example, values 2 and 3 give 5
            // with Add and 6 with Multiply.
            var calculation = this.Calculate == Operators.Add ? (double)0 : (double)1;

			// With None, a MonitorName of "A,B" displays only A's value, converted to double.
			if (this.Calculate == Operators.None)
			{
				calculation = System.Convert.ToDouble(valueList[0].Value);
			}
			else
			{
				valueList.ToList().ForEach
				(
					i =>
						{
							switch (this.Calculate)
							{
								case Operators.Add:
									// A value that cannot be converted to double throws here,
									// which sends BindControl() into its collapse-and-unsubscribe
									// path.
									calculation = System.Convert.ToDouble(i.Value) + calculation;
									break;

								case Operators.Multiply:
									calculation = System.Convert.ToDouble(i.Value) * calculation;
									break;
							}
						}
				);
			}

            // Invoke blocks until the UI thread has applied the text, unlike the BeginInvoke used
            // by the other labels.
            this.Dispatcher.Invoke(() => 
            {
                if (this.ToolTip == null && valueList[0].Metadata.ContainsKey("Description"))
                {
                    this.ToolTip = valueList[0].Metadata["Description"];
                }

                this.ValueLabel.Content = string.Format(this.FormatString, calculation);

            }, DispatcherPriority.Normal);
        }

		private void LabelEx_Loaded(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(MonitorName))
			{
				return;
			}

			this.BindControl();
		}

        private void LabelEx_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unsubscribe();
        }

        public void Notify(IObservable o)
		{
			this.BindControl();
		}

		public void Notify(IObservable o, IList<IValue> valueList)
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

			this.BindControl();
        }
    }
}
