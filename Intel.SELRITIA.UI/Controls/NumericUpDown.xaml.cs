/*
 * Spinner for a double that raises its own changed event for each of Minimum, Maximum and Value.
 * Value is accepted only inside the range and is otherwise ignored without an event, and changing
 * either bound moves Value back to Minimum. With IsPECI set the range is read inverted: Minimum is
 * the larger number and Maximum the smaller, and the buttons step in the matching direction. The
 * display text is refreshed after each accepted change, before any event is raised.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;

namespace Intel.SELRITIA.UI.Controls
{
	public partial class NumericUpDown : UserControl
	{
		public event RoutedPropertyChangedEventHandler<double> ValueChanged;
		public event RoutedPropertyChangedEventHandler<double> MinimumChanged;
		public event RoutedPropertyChangedEventHandler<double> MaximumChanged;

		private double m_dMinValue;
		private double m_dMaxValue;
		private double m_dValue;
		private bool m_bIsPECI;

		public double Value
        {
			get => m_dValue;
			set
			{
				// With the defaults 0..100, setting 50 raises ValueChanged(0, 50), while setting
				// 150 changes nothing and raises nothing. In IsPECI mode with Minimum 100 and
				// Maximum 20, 50 is accepted and 10 is ignored.
				if (value != m_dValue)
				{
                    if (m_bIsPECI)
                    {
                        if ((m_dMinValue >= value) && (value >= m_dMaxValue))
                        {
                            double dOldValue = m_dValue;
                            m_dValue = value;
                            UpdateTextBlock();
                            // The old argument holds the value from before the change.
                            OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, value));
                        }
                    }
                    else
                    {
                        if ((m_dMinValue <= value) && (value <= m_dMaxValue))
                        {
                            double dOldValue = m_dValue;
                            m_dValue = value;
                            UpdateTextBlock();
                            OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, value));
                        }
                    }
                }
            }
		}

        /// <summary>
        /// The setter only stores the flag. Existing bounds and Value are not rechecked, and later
        /// changes are validated under the new reading.
        /// </summary>
        public bool IsPECI
        {
			get => m_bIsPECI;
			set => m_bIsPECI = value;
		}

		public double Minimum
        {
			get => m_dMinValue;
			set
			{
				if (value != m_dMinValue)
                {
                    if (m_bIsPECI)
                    {
                        // In IsPECI mode a new Minimum must be at least Maximum. From the defaults
                        // 0 and 100 with IsPECI on, set Minimum to 100 before setting Maximum to
                        // 20; in the other order 20 is rejected because 0 is not at least 20.
                        if (value >= m_dMaxValue)
                        {
                            double dOldMin = m_dMinValue;
                            double dOldValue = m_dValue;
                            m_dMinValue = value;
                            // Changing either bound resets Value to Minimum and raises
                            // ValueChanged when Value moves.
                            m_dValue = m_dMinValue;
                            UpdateTextBlock();
                            // MinimumChanged fires before ValueChanged, so a handler for the bound
                            // already sees the reset Value.
                            OnMinValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMin, value));
                            if (dOldValue != m_dValue)
                                OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, m_dValue));
                        }
                    }
                    else
                    {
                        if (value <= m_dMaxValue)
                        {
                            double dOldMin = m_dMinValue;
                            double dOldValue = m_dValue;
                            m_dMinValue = value;
                            m_dValue = m_dMinValue;
                            UpdateTextBlock();
                            OnMinValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMin, value));
                            if (dOldValue != m_dValue)
                                OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, m_dValue));
                        }
                    }
				}
            }
		}

		public double Maximum
        {
			get => m_dMaxValue;
			set
			{
				if (value != m_dMaxValue)
                {
                    if (m_bIsPECI)
                    {
                        // Mirrors the Minimum rule: in IsPECI mode a Maximum above Minimum is
                        // dropped without any event.
                        if (m_dMinValue >= value)
                        {
                            double dOldMax = m_dMaxValue;
                            double dOldValue = m_dValue;
                            m_dMaxValue = value;
                            m_dValue = m_dMinValue;
                            UpdateTextBlock();
                            OnMaxValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMax, value));
                            if (dOldValue != m_dValue)
                                OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, m_dValue));
                        }
                    }
                    else
                    {
                        if (m_dMinValue <= value)
                        {
                            double dOldMax = m_dMaxValue;
                            double dOldValue = m_dValue;
                            m_dMaxValue = value;
                            m_dValue = m_dMinValue;
                            UpdateTextBlock();
                            OnMaxValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMax, value));
                            if (dOldValue != m_dValue)
                                OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, m_dValue));
                        }
                    }
				}
            }
		}

		public NumericUpDown()
        {
			InitializeComponent();

			// Set the default values
			m_dMinValue = 0;
			m_dMaxValue = 100;
            m_bIsPECI = false;
			// Value starts at Minimum, 0, and the text box shows it at once.
			m_dValue = m_dMinValue;
			UpdateTextBlock();
		}

		protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<double> objArgs)
        {
			ValueChanged?.Invoke(this, objArgs);
		}

		protected virtual void OnMaxValueChanged(RoutedPropertyChangedEventArgs<double> objArgs)
        {
			MaximumChanged?.Invoke(this, objArgs);
		}

		protected virtual void OnMinValueChanged(RoutedPropertyChangedEventArgs<double> objArgs)
        {
			MinimumChanged?.Invoke(this, objArgs);
		}

		/// <summary>
		/// In IsPECI mode "up" moves toward Maximum, the smaller number, so it subtracts 1. A step
		/// that overshoots is rejected by the Value setter: 99.5 + 1 against a Maximum of 100
		/// leaves Value at 99.5.
		/// </summary>
		private void upButton_Click(object objSender, EventArgs objArgs)
        {
            if (m_bIsPECI)
            {
                if (Value > m_dMaxValue)
                {
                    Value -= 1;
                }
            }
			else 
            {
                if (Value < m_dMaxValue)
                {
                    Value += 1;
                }
			}
			
		}

		/// <summary>
		/// Mirrors the up button: in IsPECI mode stepping down adds 1, moving toward the larger
		/// Minimum.
		/// </summary>
		private void downButton_Click(object objSender, EventArgs objArgs)
        {
            if (m_bIsPECI)
            {
                if (Value < m_dMinValue)
                {
                    Value += 1;
                }
            }
			else 
            {
                if (Value > m_dMinValue)
                {
                    Value -= 1;
                }
			}
		}

		private void UpdateTextBlock()
        {
			// Uses the current culture's default double formatting, so 2.5 may show as "2,5".
			valueText.Text = m_dValue.ToString();
		}
	}
}
