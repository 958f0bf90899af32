/*
 * Shows one monitored voltage reading as a text value, min/max labels and a progress bar coloured
 * from the reading's danger and warning thresholds. On Loaded it subscribes itself to the monitor
 * factory under MonitorName, and on Unloaded it unsubscribes. Readings arrive through
 * IObserver.Notify and are queued to the dispatcher, where the first value's metadata drives the
 * labels, the mirrored bar value and the rebuilt gradient.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Intel.SELRITIA.Monitoring;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Controls
{
	public partial class VoltageMeter : UserControl, IObserver
	{
		/// <summary>
		/// Composite format used for the value label and the bar tooltip; the constructor sets it
		/// to two decimals followed by " V".
		/// </summary>
		public string ValueFormat { get; set; }
		public string MonitorName { get; set; }

		public string DisplayName 
		{ 
			get
			{
				return labelCPUVoltage.Text;
			}
			set
			{
				labelCPUVoltage.Text = value;
			}
		}

		public VoltageMeter()
		{
			InitializeComponent();

			this.ValueFormat = "{0:F2} V";

			// Subscribing waits for Loaded so that a MonitorName set after construction is used.
			this.Loaded +=new RoutedEventHandler(VoltageMeter_Loaded);
			this.Unloaded +=new RoutedEventHandler(VoltageMeter_Unloaded);
		}

		#region Event Handlers

		private void VoltageMeter_Loaded(object sender, RoutedEventArgs e)
		{
			IObservable observable = Intel.SELRITIA.Monitoring.MonitorFactory.GetInstance();
			// An empty MonitorName collapses the control so it takes no layout space, while a
			// failed subscription only hides it and keeps its slot.
			if(!String.IsNullOrEmpty(this.MonitorName))
			{
				bool subscribed = false;
				try {
					subscribed = ControlHelper.TrySubscribe(observable, (IObserver)this, MonitorName);
				} catch (Exception exception) {
					NotificationManager.Post(AlertType.Error, "Error initializing voltage meter", String.Format("Cannot subscribe to [{0}]", MonitorName));
					LoggingManager.Post(AlertType.Error, "Error initializing voltage meter", exception);
				}
				// subscribed stays false when TrySubscribe throws, so an exception also leaves the
				// meter hidden.
				this.Visibility = (subscribed ? Visibility.Visible : Visibility.Hidden);
			}
			else
			{
				this.Visibility = Visibility.Collapsed;
			}
		}

		private void VoltageMeter_Unloaded(object sender, RoutedEventArgs e)
		{
			if(!String.IsNullOrEmpty(this.MonitorName))
			{
				// Names are tried in order, and the loop stops after the first unsubscribe call
				// that returns without throwing.
				String[] monitors = MonitorName.Split(',');
				foreach(String monitor in monitors)
				{
					try {
						Intel.SELRITIA.Monitoring.MonitorFactory.GetInstance().Unsubscribe(monitor, (IObserver)this);
						break;
					} catch (Exception exception) {
						NotificationManager.Post(AlertType.Error, "Error deinitializing voltage meter", String.Format("Cannot stop subscription for [{0}]", MonitorName));
						LoggingManager.Post(AlertType.Error, "Error deinitializing voltage meter", exception);
					}
				}
			}
		}
		#endregion

		#region IObserver Members

		void IObserver.Notify(IObservable o)
		{
		}

		void IObserver.Notify(IObservable o, IList<IValue> valueList)
		{
			// Updates are dropped while the meter is not visible, and only the first entry of the
			// list is shown.
			if( !IsVisible) return;
			if( valueList.Count == 0 || valueList[0] == null) return;

			Action<IValue> doWithUIAction = delegate(IValue value)
			{
				double data = Convert.ToDouble(value.Value);
				double min = Convert.ToDouble(value.Metadata["Min"]);
				double max = Convert.ToDouble(value.Metadata["Max"]);

				double dLowDanger = Convert.ToDouble(value.Metadata["LowDanger"]);
				double dHighDanger = Convert.ToDouble(value.Metadata["HighDanger"]);
				double dLowWarning = Convert.ToDouble(value.Metadata["LowWarning"]);
				double dHighWarning = Convert.ToDouble(value.Metadata["HighWarning"]);

				// Set the tooltip to the actual value.
				labelCPUValue.Text = String.Format(this.ValueFormat, value.Value);
				labelCPUValue.ToolTip = value.Metadata["Description"];
				labelCPUMax.Text = String.Format("{0:F2}", max);
				labelCPUMin.Text = String.Format("{0:F2}", min);

				// We have to reverse the values displayed because the
				// progress bar fills from left to right.
				CPURainbow.Maximum = max;
				CPURainbow.Minimum = min;
				// The bar value is mirrored within the range: with min 1.0, max 1.5 and a reading
				// of 1.2, the bar is set to 1.3.
				CPURainbow.Value = (max - data) + min;
				CPURainbow.ToolTip = String.Format(this.ValueFormat, value.Value);

				// Modify the background of the progress bar.
				LinearGradientBrush bground = this.Resources["DangerProgressBarBrush"] as LinearGradientBrush;
				Style bgroundStyle = this.Resources["DangerProgressBar"] as Style;
				// A frozen brush cannot be changed, so the gradient is rebuilt only on a mutable
				// brush and only when the style is found.
				if (null != bground && !bground.IsFrozen && null != bgroundStyle)
				{
					// Offsets are fractions of the min-max range, and each inner stop sits halfway
					// between two thresholds: with min 0.8, max 1.6, LowDanger 0.9 and LowWarning
					// 1.0, the first yellow stop is at (0.95 - 0.8) * 1.25 = 0.1875.
					double sweep = 1 / (max - min);
					bground.GradientStops.Clear();
					GradientStop gstop = new GradientStop();
					gstop.Color = Colors.Red;
					gstop.Offset = 0.0;
					bground.GradientStops.Insert(0, gstop);

					gstop = new GradientStop();
					gstop.Color = Colors.Yellow;
					gstop.Offset = ((dLowWarning - dLowDanger) / 2 + dLowDanger - min) * sweep;
					bground.GradientStops.Insert(1, gstop);

					gstop = new GradientStop();
					gstop.Color = Colors.Green;
					gstop.Offset = ((dHighWarning - dLowWarning) / 2 + dLowWarning - min) * sweep;
					bground.GradientStops.Insert(2, gstop);

					gstop = new GradientStop();
					gstop.Color = Colors.Yellow;
					gstop.Offset = ((dHighDanger - dHighWarning) / 2 + dHighWarning - min) * sweep;
					bground.GradientStops.Insert(3, gstop);

					gstop = new GradientStop();
					gstop.Color = Colors.Red;
					gstop.Offset = 1.0;
					bground.GradientStops.Insert(4, gstop);

					CPURainbow.Style = bgroundStyle;
				}
			};
			// Notify may run off the UI thread, so the update is queued on the control's
			// dispatcher with the first value as its argument.
			labelCPUValue.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, doWithUIAction, valueList[0]);
		}

		#endregion
	}
}
