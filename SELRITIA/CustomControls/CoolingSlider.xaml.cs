/*
 * Wraps a labelled slider that sets one fan's speed in percent and passes the rounded value to a
 * caller-supplied handler when the mouse button is released. Mode decides whether the user can
 * drag it at all. In Manual mode, the slider under the pointer copies each new value onto every
 * fan added with AddConnectedFan, so one slider drives a group.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.CustomControls
{
	public partial class CoolingSlider : UserControl
	{
		public enum CoolingMode { Auto, Manual };

		public string Name
		{
			get { return x_FanName.Content.ToString(); }
			set { x_FanName.Content = value; }
		}
		public double Value
		{
			get { return x_SliderControl.Value; }
			set { x_SliderControl.Value = value; }
		}
		public double DefaultValue
		{
			get { return m_DefaultValue; }
		}
        public Slider Slider
        {
            get { return x_SliderControl; }
            set { x_SliderControl = value; }
        }
        public Label RPMs
        {
            get { return x_FanRPM; }
            set { x_FanRPM = value; }
        }
		public CoolingMode Mode
		{
			get { return m_mode; }
			set
			{
				m_mode = value;

				// Auto disables the whole control, so only code that sets Value moves the slider.
				switch(value)
                {
					case CoolingMode.Auto:
						this.IsEnabled = false;
						break;
					case CoolingMode.Manual:
						this.IsEnabled = true;
						break;
				}
			}
		}

		public CoolingSlider()
		{
			LoggerProxy.LogDebugMessage("CoolingSlider::CoolingSlider()", "Base initialization for CoolingSlider");
			InitializeComponent();

			m_isSelected = false;

			m_ConnectedFans = new ArrayList();
		}

		public CoolingSlider(string FanName, double DefaultValue, RoutedEventHandler ApplyHandler) 
			: this()
		{
			LoggerProxy.LogDebugMessage("CoolingSlider::CoolingSlider(String, RoutedEventHandler)", "Fan Name is:" + FanName);
			x_FanName.Content = FanName;
			m_DefaultValue = DefaultValue;
			Apply = ApplyHandler;
		}

		#region Event Handlers

		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			LoggerProxy.LogDebugMessage("CoolingSlider::OnMouseEnter", e.ToString());
			base.OnMouseEnter(e);
			// Marks this slider as the one the user is driving; OnValueChanged copies values to
			// linked fans only while this flag is set.
			m_isSelected = true;
		}
		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			LoggerProxy.LogDebugMessage("CoolingSlider::OnMouseLeave", e.ToString());
			base.OnMouseLeave(e);
			m_isSelected = false;
		}
		private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			LoggerProxy.LogDebugMessage("CoolingSlider::OnValueChanged", e.ToString());
			x_SliderControl.ToolTip = Math.Round(x_SliderControl.Value).ToString() + "%";
			switch(m_mode)
            {
				case CoolingMode.Auto:
					// Snaps values to whole percents, e.g. 42.6 becomes 43. Writing 43 back raises
					// ValueChanged once more, where rounding leaves the value unchanged and the
					// repeat stops.
					x_SliderControl.Value = Math.Round(e.NewValue);
					break;
				case CoolingMode.Manual:
					// Check if this fan control is the one that is on focus,
					// in the case that we are in multiple fan mode.

					if (m_isSelected)
					{
                        // Loop around our table of connected fans
                        foreach (CoolingSlider fanControl in m_ConnectedFans)
						{
							// Linked sliders are not under the pointer, so their m_isSelected is
							// false and they do not copy onward, which keeps mutual links from
							// looping. Links are one way: A.AddConnectedFan(B) lets A drive B
							// only.
							fanControl.Value = e.NewValue;
						}
					}
					break;
			}
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
            LoggerProxy.LogDebugMessage("CoolingSlider::OnValueChanged", e.ToString());
            // Old and new value are both the rounded current value, e.g. 57.4 gives 57 for each.
            // Source is this control so the handler can tell which fan was released.
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(Math.Round(this.Value),
					Math.Round(this.Value));
			args.RoutedEvent = e.RoutedEvent;
			args.Source = this;
			Apply(sender, args);
		}

		#endregion

		public void AddConnectedFan(CoolingSlider fanControl)
		{
            m_ConnectedFans.Add(fanControl);
		}
        
        #region data members
        
        CoolingMode m_mode;
		bool m_isSelected;
		RoutedEventHandler Apply;
		ArrayList m_ConnectedFans;
		double m_DefaultValue;
		
		#endregion
	}
}
