/*
 * A spinner that keeps a value between two bounds and raises events when the value or a bound
 * changes. The up and down buttons step the value by one through the Value setter, which ignores
 * anything outside the range and refreshes the text only when it accepts a value. With IsPECI set
 * the range is reversed: Minimum is the larger number, Maximum the smaller, and stepping up lowers
 * the value. Changing either bound resets the value to Minimum.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        #region Private fields

        // Scale's min & max value
        private double m_dMinValue;
        /// <summary>
        /// In PECI mode this is the smaller of the two bounds, and m_dMinValue the larger.
        /// </summary>
        private double m_dMaxValue;

        private double m_dValue;

        // Stating the tuning type to change the max-min value check
        private bool m_bIsPECI;

        #endregion


        #region Public events

        /// <summary>
        /// Raised synchronously after the field and text are updated, so handlers read the new
        /// Value; the old and new values travel in the event args.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
        public event RoutedPropertyChangedEventHandler<double> MinimumChanged;
        public event RoutedPropertyChangedEventHandler<double> MaximumChanged;

        #endregion


        #region Public properties

        public double Value
        {
            get
            {
                return m_dValue;
            }
            set
            {

                // Don't send notifications if there is no change
                if (value == m_dValue)
                {
                    return;
                }

                double dOldValue = m_dValue;

                // PECI has min & max reversed
                if (m_bIsPECI)
                {
                    // Reversed check: with Minimum 0 and Maximum -30, -5 is accepted, while 5 or
                    // -31 are dropped with no event and no exception.
                    if (m_dMinValue >= value && value >= m_dMaxValue)
                    {
                        m_dValue = value;
                        UpdateTextBlock();
                        OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, value));
                    }
                }
                else
                {
                    if (m_dMinValue <= value && value <= m_dMaxValue)
                    {
                        m_dValue = value;
                        UpdateTextBlock();
                        OnValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldValue, value));
                    }
                }
            }
        }

        /// <summary>
        /// Only selects which comparisons the setters and buttons use; changing it leaves the
        /// stored bounds and value as they are, so set it before Minimum and Maximum.
        /// </summary>
        public bool IsPECI
        {
            get
            {
                return m_bIsPECI;
            }
            set
            {
                m_bIsPECI = value;
            }
        }

        public double Minimum
        {
            get
            {
                return m_dMinValue;
            }
            set
            {

                // Don't send notifications if there is no change
                if (value == m_dMinValue)
                {
                    return;
                }

                // In PECI mode a new minimum must be at or above the maximum, in normal mode at or
                // below it; a rejected bound changes nothing.
                double dOldMinValue = m_dMinValue;

                // PECI has min & max reversed
                if (m_bIsPECI)
                {
                    if (value >= m_dMaxValue)
                    {
                        m_dMinValue = value;
                        // Accepting a bound moves the value to the new minimum, but only
                        // MinimumChanged is raised, not ValueChanged.
                        m_dValue = m_dMinValue;
                        UpdateTextBlock();
                        OnMinValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMinValue, value));
                    }
                }
                else
                {
                    if (value <= m_dMaxValue)
                    {
                        m_dMinValue = value;
                        m_dValue = m_dMinValue;
                        UpdateTextBlock();
                        OnMinValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMinValue, value));
                    }
                }
            }
        }

        public double Maximum
        {
            get
            {
                return m_dMaxValue;
            }
            set
            {

                // Don't send notifications if there is no change
                if (value == m_dMaxValue)
                {
                    return;
                }

                double dOldMaxValue = m_dMaxValue;

                // PECI has min & max reversed
                if (m_bIsPECI)
                {
                    if (m_dMinValue >= value)
                    {
                        m_dMaxValue = value;
                        // A maximum change also resets the value to Minimum: with range 0..100 and
                        // value 50, setting Maximum to 80 leaves the value at 0.
                        m_dValue = m_dMinValue;
                        UpdateTextBlock();
                        OnMaxValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMaxValue, value));
                    }
                }
                else
                {
                    if (m_dMinValue <= value)
                    {
                        m_dMaxValue = value;
                        m_dValue = m_dMinValue;
                        UpdateTextBlock();
                        OnMaxValueChanged(new RoutedPropertyChangedEventArgs<double>(dOldMaxValue, value));
                    }
                }
            }
        }

        #endregion


        #region Public methods

        public NumericUpDown()
        {
            // UpdateTextBlock writes to valueText, so InitializeComponent must run first; the
            // defaults give a normal range of 0..100 starting at 0.
            this.InitializeComponent();

            // Set default values
            m_dMinValue = 0;
            m_dMaxValue = 100;
            m_bIsPECI = false;

            // Set the default value to the minimum
            this.m_dValue = this.m_dMinValue;

            UpdateTextBlock();
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Protected virtual so a subclass can intercept or extend the notification; the event is
        /// raised only when a handler is attached.
        /// </summary>
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<double> objArgs)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this,objArgs);
            }
        }

        protected virtual void OnMaxValueChanged(RoutedPropertyChangedEventArgs<double> objArgs)
        {
             if (MaximumChanged != null)
            {
                MaximumChanged(this, objArgs);
            }
        }

        protected virtual void OnMinValueChanged(RoutedPropertyChangedEventArgs<double> objArgs)
        {
            if (MinimumChanged != null)
            {
                MinimumChanged(this, objArgs);
            }
        }

        #endregion


        #region Private event handlers

        /// <summary>
        /// Steps one unit toward Maximum; the guard skips a setter call that would be rejected
        /// anyway. In normal mode with Maximum 100, value 99 goes to 100 and then stays there.
        /// </summary>
        private void upButton_Click(object objSender, EventArgs objArgs)
        {
            // In PECI mode with Maximum -30, value -29 steps down to -30 and then stays there.
            if (m_bIsPECI)
            {
                // PECI has min & max reversed
                if (this.Value > m_dMaxValue)
                {
                    // PECI increases in decreasing values
                    this.Value -= 1;
                }
            }
            else
            {
                if (this.Value < m_dMaxValue)
                {
                    this.Value += 1;
                }
            }
        }

        /// <summary>
        /// Mirrors the up button, stepping one unit toward Minimum, so in PECI mode the number
        /// rises: value -5 with Minimum 0 becomes -4.
        /// </summary>
        private void downButton_Click(object objSender, EventArgs objArgs)
        {
            if (m_bIsPECI)
            {
                // PECI has min & max reversed
                if (this.Value < m_dMinValue)
                {
                    // PECI decreases in increasing values
                    this.Value += 1;
                }
            }
            else
            {
                if (this.Value > m_dMinValue)
                {
                    this.Value -= 1;
                }
            }
        }

        /// <summary>
        /// Formats with the current culture's default number format, so 1.5 can appear as 1,5.
        /// </summary>
        private void UpdateTextBlock()
        {
            this.valueText.Text = m_dValue.ToString();
        }

        #endregion

    }
}
