/*
 * Wraps a WPF progress bar with a title label and a label showing the current value. Range, value
 * and margin pass straight through to the inner bar, and the value text is built with
 * FormatString.
 */
namespace Intel.SELRITIA.UI.Controls
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : UserControl
    {
        public string FormatString { get; set; }

        public double Minimum
        {
            get
            {
                return ValueProgressBar.Minimum;
            }

            set
            {
                ValueProgressBar.Minimum = value;
            }
        }

        public double Maximum
        {
            get
            {
                return ValueProgressBar.Maximum;
            }

            set
            {
                ValueProgressBar.Maximum = value;
            }
        }

        public string Title
        {
            get
            {
                return Convert.ToString(NameLabel.Content);
            }

            set
            {
                NameLabel.Content = value;
            }
        }

        public double Value
        {
            get
            {
                return ValueProgressBar.Value;
            }

            set
            {
                ValueProgressBar.Value = value;
                // The label shows the value through FormatString. With the default "{0}", a value
                // of 42.5 shows as "42.5", and a null FormatString makes the label read "N/A".
                ValueLabel.Content = string.Format(FormatString ?? "N/A", value);
            }
        }

        public System.Windows.Thickness ValueMargin
        {
            get
            {
                return ValueProgressBar.Margin;
            }

            set
            {
                ValueProgressBar.Margin = value;
            }
        }

        public ProgressBar()
        {
            InitializeComponent();
            // Set after InitializeComponent so a format is in place before any Value is assigned.
            FormatString = "{0}";
        }

        private void ValueProgressBar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps the label in step with the inner bar when its value changes, using the same
            // formatting as the Value setter.
            ValueLabel.Content = string.Format(FormatString ?? "N/A", e.NewValue);
        }
    }
}
